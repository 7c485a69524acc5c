/*
 * A component holding an inspector-assigned array of GameObjects.
 */
using UnityEngine;

public class EquipmentsList : MonoBehaviour {

	public GameObject[] _equipList;

}
