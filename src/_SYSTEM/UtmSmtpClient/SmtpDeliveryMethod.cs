/*
 * Network is 0 and the default; the two pickup-directory methods are 1 and 2.
 */
namespace UT.System.Net.Mail
{

public enum SmtpDeliveryMethod
{
	Network,
	SpecifiedPickupDirectory,
	PickupDirectoryFromIis
}
}
