/*
 * Component holding an integer ID, which is -1 until SetID assigns one.
 */
using UnityEngine;

[System.Serializable]
public class ObjectID : MonoBehaviour {
        public int ID = -1;
        public void SetID(int id) { ID = id; }
        public int GetID() { return ID; }
	}
