/// <summary>
/// Game-wide switches.
/// </summary>
public class Global
{
	/// <summary>
	/// Mouse0 tosses grenades instead of firing the beam.
	/// </summary>
	public static bool usingGrenades = false;
}
