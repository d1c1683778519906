/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace AssemblyCSharp {
	public class GameServicesGameServiceManagerTypes {
		public GameServicesGameServiceManagerTypes ()
		{
		}
	}
}
