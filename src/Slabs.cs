using System.Collections.Generic;
using System.Runtime.InteropServices;

// Slots of T in chunks of unmanaged memory that never move, so a T* stays valid while more slots are allocated.
// T must begin with a SlabHeader. Slot 0 is never allocated, so index 0 names nothing.
public unsafe class Slabs<T> where T : unmanaged
{
    public const int CHUNK_SIZE = 256;

    /// <summary>
    /// Next never-used index; it starts at 1 so slot 0 is never handed out.
    /// </summary>
    public int size = 1;

    List<nint> chunks = new();
    Stack<int> freeIndices = new();

    public Slabs()
    {
        // The first chunk is made up front and zeroed, so slot 0 reads as unallocated and indices
        // 1 to 255 need no growth.
        chunks.Add((nint)NativeMemory.AllocZeroed(CHUNK_SIZE, (nuint)sizeof(T)));
    }

    public T* get(int index)
    {
        // No allocation check; e.g. index 300 is slot 44 of chunk 1.
        return (T*)chunks[index / CHUNK_SIZE] + index % CHUNK_SIZE;
    }

    public int allocate()
    {
        int index;
        if (freeIndices.Count > 0)
        {
            // Freed slots are reused last-freed first, so an old handle can come to name a new
            // item.
            index = freeIndices.Pop();
        }
        else
        {
            // All chunks are full; with one chunk, reaching size 256 adds a second chunk.
            if (size == chunks.Count * CHUNK_SIZE)
            {
                chunks.Add((nint)NativeMemory.AllocZeroed(CHUNK_SIZE, (nuint)sizeof(T)));
            }
            index = size++;
        }

        // The slot is zeroed, reused slots included, before the header is written, so no old state
        // survives.
        T* slot = get(index);
        *slot = default;
        SlabHeader* header = (SlabHeader*)slot;
        header->allocated = true;
        header->index = index;
        return index;
    }

    public T* tryGet(int index)
    {
        // index >= size covers indices never handed out.
        if (index >= size || !((SlabHeader*)get(index))->allocated)
        {
            return null;
        }

        return get(index);
    }

    public void free(int index)
    {
        ((SlabHeader*)get(index))->allocated = false;
        // The chunk memory stays; only the index waits on the stack for reuse.
        freeIndices.Push(index);
    }
}
