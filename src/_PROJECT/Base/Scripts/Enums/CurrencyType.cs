/// <summary>
/// Native is an alias of RealMoney (both are 1); Custom is 2.
/// </summary>
public enum CurrencyType
{
	VirtualCurrency,
	RealMoney,
	Native = RealMoney,
	Custom
}
