/// <summary>
/// Four aspect-ratio choices, each named by its width and height.
/// </summary>
public enum ASPECT_RATIO
{
	_4_3, 
	_16_10,
	_16_9,
	_17_10
}
