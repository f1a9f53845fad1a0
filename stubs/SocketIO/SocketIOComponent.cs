// Stand-in for the Unity SocketIO plugin: the component hands its work to the SocketIOClient
// package and delivers each event, with its data as a JSONObject, on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
        public string name { get; private set; }
        public JSONObject data { get; private set; }
        public override string ToString() { return string.Format("[SocketIOEvent: name={0}, data={1}]", name, data); }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url;
        SocketIOClient.SocketIO client_;
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers_ = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public bool IsConnected { get { return client_ != null && client_.Connected; } }

        public void Connect()
        {
            SocketIOClient.SocketIO client = new SocketIOClient.SocketIO(new Uri(url));
            client_ = client;
            client.OnAny((name, ctx) =>
            {
                JSONObject data = null;
                try { data = JSONObject.Create(ctx.GetValue<JsonElement>(0).GetRawText()); }
                catch (Exception) { }
                Engine.Post(() => dispatch(name, data));
                return Task.CompletedTask;
            });
            client.OnConnected += (s, e) => Engine.Post(() => { if (client_ == client) dispatch("open", null); });
            client.OnDisconnected += (s, reason) => Engine.Post(() => { if (client_ == client) dispatch("disconnect", null); });
            client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Engine.Post(() => { if (client_ == client) dispatch("error", null); });
            });
        }

        public void Close()
        {
            if (client_ == null)
                return;
            SocketIOClient.SocketIO client = client_;
            client_ = null;
            client.DisconnectAsync().ContinueWith(t => client.Dispose());
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers_.TryGetValue(ev, out list))
                handlers_[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (handlers_.TryGetValue(ev, out list))
                list.Remove(callback);
        }

        public void Emit(string ev, JSONObject data)
        {
            if (client_ == null)
                return;
            if (data == null)
                client_.EmitAsync(ev);
            else
                client_.EmitAsync(ev, new object[] { JsonDocument.Parse(data.ToString()).RootElement });
        }

        void dispatch(string ev, JSONObject data)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers_.TryGetValue(ev, out list))
                return;
            SocketIOEvent e = new SocketIOEvent(ev, data);
            foreach (Action<SocketIOEvent> callback in new List<Action<SocketIOEvent>>(list))
                callback(e);
        }

        void OnDestroy() { Close(); }
    }
}
