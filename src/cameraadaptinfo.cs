/*
 * Serializable holder for a float camera factor and an integer camera anchor Y offset.
 */
using System;

[Serializable]
public class CameraAdaptInfo
{
	public float cameraFactor;

	public int cameraAnchorYOffset;
}
