/*
 * Builds a name-to-delegate table from instance and static methods in Awake, then calls each entry
 * once by name with 0, 1 and 2.
 */
using UnityEngine;

[System.Serializable]
public class Dat{
	public string name;
	public float weight;
	public Vector3 pos;
	public int[] age = new int[2];
	public bool[] isNewer = new bool[2];
}

public class DelegateTest : MonoBehaviour {
	A a;
	B b;
	System.Collections.Generic.Dictionary<string, XXHandler> functions;
	void Awake () {
		a = new A();
		b = new B();
		functions = new System.Collections.Generic.Dictionary<string, XXHandler>();
		functions.Add("HandlerA", new XXHandler(a.HandlerA));
		functions.Add("HandlerB", new XXHandler(b.HandlerB));
		functions.Add("HandlerAStatic", new XXHandler(A.HandlerAStateic));
		Excute("HandlerA", 0);
		Excute("HandlerB", 1);
		Excute("HandlerAStatic", 2);
	}
	private void Excute(string funcName, int param){
		// An unknown name makes the dictionary indexer throw KeyNotFoundException.
		functions[funcName](param);
	}
}
