// Stand-in for the A* Pathfinding Project's AstarPath: Scan builds no graph here.
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public void Scan()
    {
    }
}
