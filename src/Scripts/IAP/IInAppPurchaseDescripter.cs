/// <summary>
/// Contract for objects that give description text, a connector string and an integer order.
/// </summary>
public interface IInAppPurchaseDescripter
{
	string GetDescription();

	string GetDescriptionConnector();

	int GetDescriptionOrder();
}
