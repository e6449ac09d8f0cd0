// Stand-in for the Unity component on a prop's prefab (PropPrototype.prefab).
// Unity is the host and is not rebuilt here; nothing in the logic calls this class.
public class PropBehaviour
{
}
