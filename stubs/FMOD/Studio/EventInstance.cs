// Stand-in for FMOD Studio's EventInstance handle: with no audio device, each instance keeps its state (playing, paused, user data, callback) until it is released and stopped.
using System;
using System.Collections.Generic;
using System.Threading;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        private static readonly Dictionary<IntPtr, State> States = new Dictionary<IntPtr, State>();
        private static long _lastHandle;

        public IntPtr handle;

        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        internal static EventInstance Create()
        {
            var instance = new EventInstance(new IntPtr(Interlocked.Increment(ref _lastHandle)));
            lock (States)
            {
                States[instance.handle] = new State();
            }

            return instance;
        }

        private State Get()
        {
            lock (States)
            {
                return States.TryGetValue(handle, out State state) ? state : null;
            }
        }

        public bool isValid()
        {
            return Get() != null;
        }

        public RESULT start()
        {
            State state = Get();
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }

            state.Playing = true;
            return RESULT.OK;
        }

        /// <summary>
        /// The stop mode is ignored: the instance stops at once, with no fade-out.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            State state = Get();
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }

            state.Playing = false;
            if (state.Released)
            {
                Destroy(state);
            }

            return RESULT.OK;
        }

        /// <summary>
        /// FMOD destroys a released, stopped instance later in its asynchronous update; here it is
        /// destroyed, and its DESTROYED callback run, at once on the calling thread.
        /// </summary>
        public RESULT release()
        {
            State state = Get();
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }

            state.Released = true;
            if (!state.Playing)
            {
                Destroy(state);
            }

            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            State state = Get();
            if (state != null)
            {
                state.Paused = paused;
            }

            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>
        /// Any parameter name is accepted, unlike FMOD, which returns an error for a parameter the
        /// event lacks.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            State state = Get();
            if (state != null)
            {
                state.Parameters[name] = value;
            }

            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            State state = Get();
            if (state != null)
            {
                state.Attributes = attributes;
            }

            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setUserData(IntPtr userdata)
        {
            State state = Get();
            if (state != null)
            {
                state.UserData = userdata;
            }

            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            State state = Get();
            userdata = state?.UserData ?? IntPtr.Zero;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>
        /// The stub only ever invokes DESTROYED, never the STARTED, STOPPED or programmer-sound
        /// callbacks FMOD raises.
        /// </summary>
        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            State state = Get();
            if (state != null)
            {
                state.Callback = callback;
                state.CallbackMask = callbackmask;
            }

            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        private void Destroy(State state)
        {
            if (state.Callback != null && (state.CallbackMask & EVENT_CALLBACK_TYPE.DESTROYED) != 0)
            {
                state.Callback(EVENT_CALLBACK_TYPE.DESTROYED, handle, IntPtr.Zero);
            }

            lock (States)
            {
                States.Remove(handle);
            }
        }

        private sealed class State
        {
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
            public bool Playing;
            public bool Paused;
            public bool Released;
            public IntPtr UserData;
            public ATTRIBUTES_3D Attributes;
            public EVENT_CALLBACK Callback;
            public EVENT_CALLBACK_TYPE CallbackMask;
        }
    }
}
