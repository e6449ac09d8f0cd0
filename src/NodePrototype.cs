/*
 * Lists, in order, the connection points addNode creates for one node.
 */
using System.Collections.Generic;

public class NodePrototype
{
    public List<ConnectionPointPrototype> connections = new();
}
