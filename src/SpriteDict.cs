
/// <summary>
/// SpriteDict choices; None is 0 and thus the default; there is no Length member.
/// </summary>
public enum SpriteDict {
	None,

	d512,
	d512_512,
	d1024,
	d1024_1024,
	d1024_1024_512,
	d1024_512,
	d1024_1024_1024_1024,
	d1024_1024_256,
	d1024_1024_1024,
    d128_128,
    d64,
    d128,
    d32,
    d256,
    d2048,
    d2048_512,
}
