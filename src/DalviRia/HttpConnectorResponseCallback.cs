/*
 * Callback signature for an HTTP reply: success flag, response body and error text.
 */
namespace DalviRia
{
    public delegate void HttpConnectorResponseCallback(bool isSuccess, string responseContent, string responseError);
}
