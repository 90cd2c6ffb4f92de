using System.Reflection.Emit;

//auto-generated on 2017-05-17 01:33:17


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum GameVersion : int {
	/// <summary>
	/// The version names are digit strings. The enum values rise in the same order as those names,
	/// so versions can be compared with less-than and greater-than.
	/// </summary>
	None, // = 0
	_0100, // = 1
	_0500, // = 2
	_0600, // = 3
	_0900, // = 4
	_0901, // = 5
	_0902, // = 6
	_0903, // = 7
	_0904, // = 8
	_0905, // = 9
	_0906, // = 10
	_0907, // = 11
	_0908, // = 12
	_0909, // = 13
	_0910, // = 14
	_0911, // = 15
	_0912, // = 16
	_0913, // = 17
	_0914, // = 18
	_0915, // = 19
	_0916, // = 20
	_0917, // = 21
	_0918, // = 22
	_0919, // = 23
	_0920, // = 24
	_0921, // = 25
	_0922, // = 26
	_0923, // = 27
	_0924, // = 28
	_0925, // = 29
	_0926, // = 30
	_0927, // = 31
	_0928, // = 32
	_0929, // = 33
	_0930, // = 34
	_0931, // = 35
	_0932, // = 36
	_0933, // = 37
	_0934, // = 38
	_0935, // = 39
	_0936, // = 40
	_0937, // = 41
	_0938, // = 42
	_1000, // = 43
	/// <summary>
	/// Next is kept last, above every released version.
	/// </summary>
	Next, // = 44
	/// <summary>
	/// UnknownGameVersion is another name for None.
	/// </summary>
	UnknownGameVersion = None,
}
