/*
 * Delegate for completion callbacks that receives the sender and an AsyncCompletedEventArgs.
 */
using System.ComponentModel;

namespace UT.System.Net.Mail
{

public delegate void SendCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
