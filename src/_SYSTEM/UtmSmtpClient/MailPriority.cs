/*
 * Normal is 0 and so the default; Low is 1 and High is 2.
 */
namespace UT.System.Net.Mail
{

public enum MailPriority
{
	Normal,
	Low,
	High
}
}
