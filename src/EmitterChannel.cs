/// <summary>
/// Three channel states with explicit values: None -1, Reserved 0, Any 1.
/// </summary>
public enum EmitterChannel
{
	None = -1,
	Reserved = 0,
	Any = 1
}
