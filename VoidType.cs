/// <summary>
/// Its private constructor leaves VOID as the only instance outside the class.
/// </summary>
public class VoidType
{
	private VoidType() 
	{

	}

	public static VoidType VOID = new VoidType();
}
