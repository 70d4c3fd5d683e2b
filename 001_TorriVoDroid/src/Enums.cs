/*
 * Enumerations for squircle kinds and screen-aspect categories used by layouts.
 */
namespace TorriVo.Droid
{
	public enum SquircleType
	{
		Error,
		Card,
		Line,
		Badge,
		Button,
		SquareButton,
		AnswerButton,
		RhymeCard
	}

	public enum AspectType
	{
		Short,
		Medium,
		Long
	}
}
