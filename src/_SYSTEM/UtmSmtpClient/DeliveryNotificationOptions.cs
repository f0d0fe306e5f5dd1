/*
 * Flags values combine bitwise, so OnSuccess|OnFailure is 3; None is 0, and Never sits alone on
 * bit 0x8000000.
 */
using System;

namespace UT.System.Net.Mail
{

[Flags]
public enum DeliveryNotificationOptions
{
	None = 0,
	OnSuccess = 1,
	OnFailure = 2,
	Delay = 4,
	Never = 0x8000000
}
}
