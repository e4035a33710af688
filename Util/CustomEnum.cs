using System.Collections.Generic;

namespace Util {
/*****************************************************
 * CustomEnum
 * 
 * A Faux Enum.
 *****************************************************/
public class CustomEnum<T> where T : CustomEnum<T> {
	/// <summary>
	/// The name of the enum that this is.
	/// </summary>
	public readonly string name_;
	/// <summary>
	/// The rank or enum value of this.
	/// </summary>
	public readonly int val_ = NextVal++;
	
	/// <summary>
	/// Statics are per closed generic type, so each T has its own counter and tables. Instances are
	/// added in construction order, so Typecast(i) returns the instance whose val_ is i.
	/// </summary>
	private static List<T> Typecaster = new List<T>();
	private static Dictionary<string, T> StringCast = new Dictionary<string, T>();
	private static int NextVal = 0;

	/// <summary>
	/// Constructor for a CustomEnum.
	/// </summary>
	protected CustomEnum(string name)
	{
		T thisAsT = this as T;
		Typecaster.Add(thisAsT);
		// A null name still registers the value for Typecast. However, it is absent from Parse and
		// GetNames, and ToString returns null.
		if(name != null)
		{
			name_ = name;
			// Dictionary.Add throws when the same name is used twice within one T.
			StringCast.Add(name, thisAsT);
		}
	}

	public override string ToString() {
		return name_;
	}

	/// <summary>
	/// Typecast an int to the proper enum.
	/// </summary>
	public static T Typecast(int i)
	{
		// Throws for an index outside the range of constructed values.
		return Typecaster[i];
	}

	/// <summary>
	/// Parse a string to the proper enum.
	/// </summary>
	public static T Parse(string name)
	{
		// Throws KeyNotFoundException for a name that was never registered.
		return StringCast[name];
	}

	/// <summary>
	/// Get a list of all the names of the CustomEnum.
	/// </summary>
	public static List<string> GetNames()
	{
		return new List<string>(StringCast.Keys);
	}

	/// <summary>
	/// Returns the string value of a type.
	/// </summary>
	public static string GetName(T type) 
	{ 
		return type.name_;
	}

	public static implicit operator int(CustomEnum<T> enumObj) {
		return enumObj.val_;
	}

	public static implicit operator CustomEnum<T>(int i) {
		return Typecaster[i];
	}

	public static implicit operator T(CustomEnum<T> enumObj) {
		return (enumObj as T);
	}
}

} // end of namespace
