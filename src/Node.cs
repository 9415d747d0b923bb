using System.Collections.Generic;

/// <summary>
/// A graph node: the data it stands for and the nodes it is linked to.
/// </summary>
public class Node<T>
{
    public T Data { get; private set; }
    public List<Node<T>> Neighbors { get; private set; }

    public Node(T data)
    {
        Data = data;
        Neighbors = new List<Node<T>>();
    }
}
