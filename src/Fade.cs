/// <summary>
/// Two fade directions, In and Out, with implicit values 0 and 1.
/// </summary>
public enum Fade
{
	In,
	Out
}
