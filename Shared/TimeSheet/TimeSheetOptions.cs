namespace Finkit.ManicTime.Shared.TimeSheet
{
	public enum RoundingOption
	{
		Nearest,
		Up,
		Down
	}

	public enum TotalType
	{
		Duration,
		Billable
	}
}
