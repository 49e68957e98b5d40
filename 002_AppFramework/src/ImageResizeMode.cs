/// <summary>
/// How ImageHelper fits an image into a target size.
/// </summary>
public enum ImageResizeMode
{
	Normal,
	AutoSize,
	Center,
	Zoom,
	Crop,
}
