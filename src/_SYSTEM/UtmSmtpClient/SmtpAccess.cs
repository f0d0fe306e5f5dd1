/*
 * Three access levels: None is 0 and the default, Connect is 1, and ConnectToUnrestrictedPort is
 * 2.
 */
namespace UT.System.Net.Mail
{

public enum SmtpAccess
{
	None,
	Connect,
	ConnectToUnrestrictedPort
}
}
