namespace Calculation.Database
{
	/// <summary>
	/// Type tags of the binary format written by SerializationWriter and read by SerializationReader.
	/// Zero stands for null.
	/// </summary>
	public enum ObjType : byte
	{
		boolType = 1,
		byteType = 2,
		uint16Type = 3,
		uint32Type = 4,
		uint64Type = 5,
		sbyteType = 6,
		int16Type = 7,
		int32Type = 8,
		int64Type = 9,
		charType = 10,
		stringType = 11,
		singleType = 12,
		doubleType = 13,
		decimalType = 14,
		dateTimeType = 15,
		byteArrayType = 16,
		charArrayType = 17,
		guid = 18,
		remotable = 19,
		otherType = 20
	}
}
