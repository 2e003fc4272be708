/// <summary>
/// Screen resolutions PetCameraAdapter has camera settings for (width x height); None when unmatched.
/// </summary>
public enum ResolutionEnum
{
    None,
    _320x480,
    _480x800,
    _480x854,
    _480x640,
    _540x960,
    _600x1024,
    _640x960,
    _640x1136,
    _720x1280,
    _768x1024,
    _800x1280,
    _1080x1920,
    _1200x1920,
    _1536x2048,
    _1600x2560
}
