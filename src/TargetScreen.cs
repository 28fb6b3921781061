/// <summary>
/// Two fixed size constants, 10.8 wide by 19.2 high.
/// </summary>
public class TargetScreen
{
    public const float WIDTH = 10.8f;

    public const float HEIGHT = 19.2f;
}
