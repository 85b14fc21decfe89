namespace QUAVIRA.Math
{
  /// <summary>
  /// Mathematical constants.
  /// </summary>
  public class Constants
  {
    /// <summary>
    /// The value of Pi.
    /// </summary>
    public const double PI = 3.1415926535897932384626433832795;

    /// <summary>
    /// Two times the value of Pi.
    /// </summary>
    public const double TwoPI = 2 * PI;

    /// <summary>
    /// Pi squared.
    /// </summary>
    public const double SquaredPI = PI * PI;

    /// <summary>
    /// Half of the value of Pi.
    /// </summary>
    public const double HalfPI = PI / 2;

    /// <summary>
    /// Quarter of the value of Pi.
    /// </summary>
    public const double QuarterPI = PI / 4;

    /// <summary>
    /// The square root of three.
    /// </summary>
    public const double SquareRootThree = 1.7320508075688772935274463415059;

    /// <summary>
    /// The value of what we capture to be machine precision for a float.
    /// </summary>
    public const float PrecisionF = 0.00000047683716f;

    /// <summary>
    /// The value of what we capture to be machine precision for a double.
    /// </summary>
    public const double PrecisionD = 0.0000000000000008881784197001252;

    /// <summary>
    /// The value of one radian in degrees.
    /// </summary>
    public const double RadiansToDegrees = (180 / PI);

    /// <summary>
    /// The value of one degree in radians.
    /// </summary>
    public const double DegreesToRadians = (PI / 180);

    /// <summary>
    /// A small tolerance value.
    /// </summary>
    internal const double Epsilon = 1e-10;


    #region Public Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public Constants()
    {
    }

    #endregion Public Constructors
  }
}
