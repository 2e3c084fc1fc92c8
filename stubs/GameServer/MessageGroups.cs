// Stand-in for the game's server (the real one is not rebuilt), on this machine's loopback:
// game messages. A group of {"message","jsonData"} entries travels keyword-compressed, gzipped and
// base64-encoded inside a GameMessage envelope with a per-connection sequence number.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class MessageGroups
    {
        // Index i is written as U+0001 followed by (char)('A' + i); quotes are part of the keyword.
        public static readonly string[] Keywords = {
            "\"message\"", "\"jsonData\"", "\"playerIndex\"", "\"area\"", "\"name\"", "\"card\"", "\"cards\"",
            "\"supplyDeck\"", "\"source\"", "\"destination\"", "\"target\""
        };

        // base64(gzip(UTF-8(keywordCompressed(jsonArrayText))))
        public static string Encode(string jsonArrayText)
        {
            string text = jsonArrayText;
            for (int i = 0; i < Keywords.Length; i++)
                text = text.Replace(Keywords[i], "\u0001" + (char)('A' + i));
            MemoryStream output = new MemoryStream();
            using (GZipStream gzip = new GZipStream(output, CompressionLevel.Optimal, true))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        // One entry of a group: {"message":"<type>","jsonData":{...}}
        public static JsonObject Entry(string type, JsonNode jsonData)
        {
            return new JsonObject { ["message"] = type, ["jsonData"] = jsonData ?? new JsonObject() };
        }

        // {"message":"GameMessage","data":{"messageName":"messageGroup","data":{"sequenceNumber":n,"messages":"<encoded>"}}}
        public static JsonObject Envelope(int sequenceNumber, IEnumerable<JsonObject> entries)
        {
            JsonArray array = new JsonArray();
            foreach (JsonObject e in entries) array.Add(e);
            return new JsonObject
            {
                ["message"] = "GameMessage",
                ["data"] = new JsonObject
                {
                    ["messageName"] = "messageGroup",
                    ["data"] = new JsonObject { ["sequenceNumber"] = sequenceNumber, ["messages"] = Encode(array.ToJsonString(Server.Json)) }
                }
            };
        }
    }

    public partial class Session
    {
        readonly object pGameLock = new object();
        readonly List<string> pGameFrames = new List<string>();   // index = sequence number

        // Sequence number the next GameMessage gets.
        public int NextSequenceNumber { get { lock (pGameLock) { return pGameFrames.Count; } } }

        // Wraps the entries into the next GameMessage, keeps the frame for pollGameMessages and sends it.
        public int SendGameMessage(IEnumerable<JsonObject> entries)
        {
            string frame;
            int seq;
            lock (pGameLock)
            {
                seq = pGameFrames.Count;
                frame = MessageGroups.Envelope(seq, entries).ToJsonString(Server.Json);
                pGameFrames.Add(frame);
            }
            Send(frame);
            return seq;
        }

        // A new game starts at sequence number 0 again (the client resets to -1 between games).
        public void ResetGameMessages()
        {
            lock (pGameLock) { pGameFrames.Clear(); pAnswerFrom = 0; }
        }

        int pAnswerFrom;   // first frame sent after the last answer taken

        /// <summary>Whether an answer (uiMultiSelectResponse) made when the client had game message
        /// sequenceNumber is new. One made before the client saw what the last answer taken brought is a
        /// repeat (after a reconnect the client sends its last answer again).</summary>
        public bool TakeAnswer(int sequenceNumber)
        {
            lock (pGameLock)
            {
                if (sequenceNumber < pAnswerFrom) return false;
                pAnswerFrom = pGameFrames.Count;
                return true;
            }
        }

        /// <summary>After a reconnect this session carries on the old one's game messages (the client keeps
        /// its sequence numbers) and sends the newest frame again: the client drops it if it had it, applies
        /// it if it was the one missed, or asks for the rest (pollGameMessages) when it missed more.</summary>
        public void TakeGameMessages(Session old)
        {
            string last = null;
            lock (old.pGameLock)
                lock (pGameLock)
                {
                    pGameFrames.Clear();
                    pGameFrames.AddRange(old.pGameFrames);
                    pAnswerFrom = old.pAnswerFrom;
                    if (pGameFrames.Count > 0) last = pGameFrames[pGameFrames.Count - 1];
                }
            if (last != null) Send(last);
        }

        // pollGameMessagesResult {messages:[frames with a sequence number above the one given]}
        public void SendPollGameMessagesResult(int afterSequenceNumber)
        {
            JsonArray frames = new JsonArray();
            lock (pGameLock)
            {
                for (int i = Math.Max(0, afterSequenceNumber + 1); i < pGameFrames.Count; i++)
                    frames.Add(JsonNode.Parse(pGameFrames[i]));
            }
            Send(new JsonObject { ["message"] = "pollGameMessagesResult", ["messages"] = frames });
        }
    }
}
