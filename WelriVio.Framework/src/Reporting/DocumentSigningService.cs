/*
 * Sends a signed document and its signature to the server through the ValidateAndSaveDocument
 * action, only while the online handler reports being online. Intialize must run first, because
 * IsOnline and ReturnSignedDocument read the fields it sets. The projection used is the first one
 * the metadata lists with that action.
 */
using WelriVio.AppData.Online;
using WelriVio.Metadata;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.Framework.Reporting
{
    /// <summary>
    /// Service for returning signed documents to the server while online
    /// </summary>
    public sealed class DocumentSigningService : IDocumentSigningService
    {
        /// <summary>
        /// The same name both selects the projection and names the action that is called.
        /// </summary>
        private const string SaveDocumentActionName = "ValidateAndSaveDocument";
        private IMetadata _metadata;
        private IOnlineDataHandler _onlineDataHandler;       

        public bool IsOnline
        {
            get { return _onlineDataHandler.IsOnline; }
        }

        public void Intialize(IMetadata metadata, IOnlineDataHandler onlineDataHandler)
        {
            _metadata = metadata;
            _onlineDataHandler = onlineDataHandler;            
        }

        public async Task ReturnSignedDocument(string luName, string keyRef, string signedUser, byte[] documentBinary, byte[] signatureBinary)
        {
            if (IsOnline)
            {
                String projectionName = _metadata.GetFirstProjectionWithAction(SaveDocumentActionName);

                // If no action is found, the method returns without sending or logging anything,
                // so the caller cannot tell that nothing was saved.
                if (_metadata.FindAction(projectionName, SaveDocumentActionName) != null)
                {
                    // The keys are the parameter names passed to the action with the call.
                    var arguments = new Dictionary<String, Object>
                    {
                        { "LuName" , luName },
                        { "KeyRef" , keyRef },
                        { "SignedUser" , signedUser },
                        { "Document" , documentBinary },
                        { "Signature" , signatureBinary }
                    };

                    // A failed save is logged and thrown on to the caller.
                    try
                    {
                        (await _onlineDataHandler.CallActionAsync(projectionName, SaveDocumentActionName, arguments, CancellationToken.None)).CheckFailure();
                    }
                    catch (Exception ex)
                    {
                        Logger.Current.Log("Failed to Save Document, Reason :" + ex.Message, MessageType.Error);
                        // A bare throw keeps the original exception and its stack trace for the
                        // caller.
                        throw;
                    }
                }
            }
        }
    }
}
