/*
 * Each frame, moves this object toward a point Distance units behind Target, measured along this
 * object's own backward axis.
 */
using UnityEngine;

[System.Serializable]
public partial class CamFollow : MonoBehaviour {
	public GameObject Target;
	public float Distance;
	public float Speed;
	
	public void Start () {

	}

	public void Update () {
		Vector3 dir = transform.rotation * new Vector3(0, 0, -1);
		Vector3 targetPos = Target.transform.position + dir * Distance;
		Vector3 delta = targetPos - transform.position;
		// Closes a Speed times deltaTime share of the gap each frame; for example, Speed 2 at
		// deltaTime 0.1 closes 20%.
		transform.position = transform.position + delta * Speed * Time.deltaTime;
	}
}
