/*
 * Tracks whether a status endpoint is reachable. The endpoint is built from the first storage
 * server in the config, using its scheme, host and port. PingServer sends one GET and reports the
 * outcome. Subscribing to OnConnectionStatusChanged starts a loop that pings every 10 real-time
 * seconds, and removing the last handler stops it. Handlers hear only about results that differ
 * from the last status they were told about.
 */
using System.Collections;
using System;
using MapOperator.Runtime.Configs;
using UnityEngine;
using UnityEngine.Networking;

namespace Gameplay
{
    public class ServerConnection : MonoBehaviour
    {
        [SerializeField]
        private ServersConfig serversConfig;

        /// <summary>
        /// Real-time waiting, so a time scale of zero does not pause the polling. One instance is
        /// reused on every pass.
        /// </summary>
        private readonly WaitForSecondsRealtime
            _waitForAnotherConnectionCheck = new WaitForSecondsRealtime(10f);

        private Coroutine _connectionCoroutine;

        private event Action<bool> OnChanged;

        public event Action<bool> OnConnectionStatusChanged
        {
            add
            {
                // A null handler is dropped without starting the polling loop.
                if (value == null)
                {
                    return;
                }
                else
                {
                    OnChanged += value;
                    CheckSubscribers();
                }
            }
            remove
            {
                OnChanged -= value;
                CheckSubscribers();
            }
        }

        private bool _connection;
        private bool _lastConnectionStatus;

        private Uri _serverUri;

        private void Awake()
        {
            _serverUri = GetServerUri();
        }

        private Uri GetServerUri()
        {
            // Only the first storage server is used, and it must exist. The scheme, host and port
            // are kept and the path is replaced.
            var serverUri = new Uri(serversConfig.StorageServers[0].Url);

            UriBuilder uriBuilder = new UriBuilder
            {
                Scheme = serverUri.Scheme,
                Host = serverUri.Host,
                Port = serverUri.Port,
                Path = "/map-operator-server/status",
            };

            return uriBuilder.Uri;
        }

        public void PingServer(Action<bool> result)
        {
            StartCoroutine(Ping(result));
        }

        private IEnumerator Ping(Action<bool> result)
        {
            var www = UnityWebRequest.Get(_serverUri);

            yield return www.SendWebRequest();

            // Any of a network error, an HTTP error or a non-empty error string counts as
            // unreachable.
            if (www.isNetworkError || www.isHttpError || !string.IsNullOrEmpty(www.error))
            {
                _connection = false;
            }
            else
            {
                _connection = true;
            }

            // The shared field is set before the callback runs. InternetConnectionChanged relies
            // on that, because it reads the field rather than its argument.
            result?.Invoke(_connection);
        }
        
        /// <summary>
        /// Keeps exactly one polling coroutine alive while at least one handler is subscribed.
        /// </summary>
        private void CheckSubscribers()
        {
            if (OnChanged != null && _connectionCoroutine == null)
            {
                _connectionCoroutine = StartCoroutine(CheckingConnectionChanged());
            }else if (OnChanged == null && _connectionCoroutine != null)
            {
                StopCoroutine(_connectionCoroutine);
                _connectionCoroutine = null;
            }
        }

        private IEnumerator CheckingConnectionChanged()
        {
            // The baseline is whatever the last ping left, which is false before any ping. So if
            // the first poll succeeds, true differs from false and handlers are notified.
            _lastConnectionStatus = _connection;
            
            while (OnChanged != null)
            {
                // The first ping of a loop happens only after a full 10-second wait.
                yield return _waitForAnotherConnectionCheck;
                PingServer(InternetConnectionChanged);
            }
        }

        private void InternetConnectionChanged(bool isInternet)
        {
            if (_lastConnectionStatus != _connection)
            {
                _lastConnectionStatus = _connection;
                OnChanged?.Invoke(isInternet);
            }
        }
    }


}
