/*
 * Start empties the static ObstacleList, which all ObstacleSet instances share.
 */
using System.Collections;
using UnityEngine;

public class ObstacleSet : MonoBehaviour
{
    public Transform[] Obstacles;

    public static ArrayList ObstacleList = new ArrayList();

	public void Start()
	{
        ObstacleList.Clear();
	}
}
