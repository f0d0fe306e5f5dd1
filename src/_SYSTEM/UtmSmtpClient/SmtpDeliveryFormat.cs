/*
 * SevenBit is 0 and therefore the default; International is 1.
 */
namespace UT.System.Net.Mail
{

public enum SmtpDeliveryFormat
{
	SevenBit,
	International
}
}
