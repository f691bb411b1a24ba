/*
 * Lists an envelope's three stages, valued 0 to 2 in declared order.
 */
namespace WELSAVAN.Loopa
{
	public enum EnvelopeStage
	{
		Attack,
		Release,
		Off
	}
}
