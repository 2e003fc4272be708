/*
 * Pairs a bundle address string with a version string; holds no logic.
 */
using UnityEngine;



public class BundleData{

	public string bundleAddress;
	
	public string version;
}
