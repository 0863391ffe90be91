/*
 * Session holds one user's Unity child container, created from the app container in the
 * constructor, plus a second container whose presence marks data as ready. SetDataUnavailableAsync
 * does nothing unless the session is started, not yet ended and has data ready; it then switches
 * services to the local layer and drops only the data-ready container. EndAsync switches to the
 * public layer and disposes both containers.
 */
using System;
using System.Threading.Tasks;

using WelriVio.Comm.TouchApps;
using WelriVio.Services;

using Unity;

namespace WelriVio.Framework.App
{
    public sealed partial class Session : IResolver
    {
        private IUnityContainer _sessionContainer;
        private IUnityContainer _dataReadyContainer;
        private bool Started { get; set; }
        private bool Ended { get; set; }

        public string UserName { get; }

        public bool IsDataReady
        {
            get { return _dataReadyContainer != null; }
        }
        
        public TouchAppAccount Account { get; }

        public bool IsTryMeMode => Account == null;

        internal Session(IUnityContainer appUnityContiner, string userName, TouchAppAccount account)
        {
            // Only the app container is required; userName and a null account are accepted, and a
            // null account puts the session in try-me mode.
            if (appUnityContiner == null) throw new ArgumentNullException(nameof(appUnityContiner));
            
            UserName = userName;
            Account = account;
            _sessionContainer = appUnityContiner.CreateChildContainer();
        }

        /// <summary>
        /// Suspends or hibernates the session
        /// </summary>
        internal async Task SetDataUnavailableAsync()
        {
            if (Started && !Ended && _dataReadyContainer != null)
            {
                await this.Resolve<IServiceManager>().SwitchServiceLayerAsync(ServiceLayer.Local);
                _dataReadyContainer.Dispose();
                _dataReadyContainer = null;
            }
        }

        internal async Task EndAsync()
        {
            if (!Started)
                throw new InvalidOperationException();

            // Ended is set before the await, so a second EndAsync call, even one made while the
            // first is still switching layers, does nothing.
            if (!Ended)
            {
                Ended = true;
                await this.Resolve<IServiceManager>().SwitchServiceLayerAsync(ServiceLayer.Public);
                if (_dataReadyContainer != null)
                {
                    _dataReadyContainer.Dispose();
                    _dataReadyContainer = null;
                }

                if (_sessionContainer != null)
                {
                    _sessionContainer.Dispose();
                    _sessionContainer = null;
                }
            }
        }
    }
}
