/// <summary>
/// SmoothMoves 动画片段名
/// </summary>
public class KAnimConstants
{
    public const string WAIT = "stand";
    public const string RUN = "run";
}
