/*
 * SOAP client proxy for the feed sync service. Each method sends one operation through
 * SoapHttpClientProtocol.Invoke, using the method's name and its SoapDocumentMethod attribute.
 * Bool answers come back as a value plus a flag saying whether the element was present, and
 * callers receive both through out parameters. The endpoint address is read from the application
 * settings when the proxy is constructed.
 */
namespace Wellara.FeedViewer.Sync.SyncV1
{
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Proxy of the sync service (document/literal, wrapped); one method per operation that Client calls.
    /// </summary>
    [WebServiceBinding(Name = "BasicHttpBinding_IFeedViewerSync", Namespace = Ns)]
    public class FeedViewerSync : SoapHttpClientProtocol
    {
        private const string Ns = "http://tempuri.org/";
        /// <summary>
        /// Every SOAP action is this prefix plus the operation name, so renaming an operation means
        /// changing the attribute string and the Invoke name together.
        /// </summary>
        private const string Action = Ns + "IFeedViewerSync/";

        public FeedViewerSync()
        {
            // The address is taken once per instance; changing the setting later does not move an
            // existing proxy.
            this.Url = Properties.Settings.Default.Feed_Viewer_Sync_FeedViewerSync;
        }

        /// <summary>
        /// The Invoke name must match this method's name, because the protocol finds the attribute
        /// by looking up the method that bears that name.
        /// </summary>
        [SoapDocumentMethod(Action + "Verify", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void Verify(string username, string password, out bool VerifyResult, [XmlIgnore] out bool VerifyResultSpecified)
        {
            object[] results = this.Invoke("Verify", new object[] { username, password });
            // Invoke returns the out values in declaration order: the result at index 0 and its
            // Specified flag at index 1.
            VerifyResult = (bool)results[0];
            VerifyResultSpecified = (bool)results[1];
        }

        [SoapDocumentMethod(Action + "CreateUser", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CreateUser(string username, string password, out bool CreateUserResult, [XmlIgnore] out bool CreateUserResultSpecified)
        {
            object[] results = this.Invoke("CreateUser", new object[] { username, password });
            CreateUserResult = (bool)results[0];
            CreateUserResultSpecified = (bool)results[1];
        }

        [SoapDocumentMethod(Action + "ChangePassword", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void ChangePassword(string username, string password, string newPassword, out bool ChangePasswordResult, [XmlIgnore] out bool ChangePasswordResultSpecified)
        {
            // The old credentials are sent along with the new password, so the service checks the
            // old ones before the change.
            object[] results = this.Invoke("ChangePassword", new object[] { username, password, newPassword });
            ChangePasswordResult = (bool)results[0];
            ChangePasswordResultSpecified = (bool)results[1];
        }

        [SoapDocumentMethod(Action + "GetSubscribedFeeds", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetSubscribedFeeds(string username, string password)
        {
            return (string)this.Invoke("GetSubscribedFeeds", new object[] { username, password })[0];
        }

        [SoapDocumentMethod(Action + "SetSubscribedFeeds", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetSubscribedFeeds(string username, string password, string subscription)
        {
            // This operation returns nothing, so the answer array Invoke returns is not read.
            this.Invoke("SetSubscribedFeeds", new object[] { username, password, subscription });
        }

        [SoapDocumentMethod(Action + "GetReadHeadlines", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetReadHeadlines(string username, string password, int from, [XmlIgnore] bool fromSpecified, int to, [XmlIgnore] bool toSpecified, int[] miss, int[] tos)
        {
            // Following the XmlSerializer convention, a false fromSpecified or toSpecified leaves
            // that element out of the request.
            return (string)this.Invoke("GetReadHeadlines", new object[] { username, password, from, fromSpecified, to, toSpecified, miss, tos })[0];
        }

        [SoapDocumentMethod(Action + "HeadlinesRead", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int[] HeadlinesRead(string username, string password, string[] urls)
        {
            // The returned array is the first element of the answer array, cast to int[].
            return (int[])this.Invoke("HeadlinesRead", new object[] { username, password, urls })[0];
        }
    }
}
