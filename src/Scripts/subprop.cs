/*
 * Unity component storing two public integers, which the Inspector can edit per object.
 */
using UnityEngine;

public class subprop: MonoBehaviour
{
	public int id;
	public int propnum;

	void Start()
	{
	}

	void Update()
	{
	}
}
