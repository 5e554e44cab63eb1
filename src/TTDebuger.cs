/*
 * Adds an optional bracketed tag to UnityEngine.Debug logging and keeps one static table of
 * console commands keyed by name. RegisterCommand adds or replaces an entry. RunCommand splits a
 * line on spaces and tabs, looks up the first word, passes the remaining words to the callback and
 * logs what it returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinyTeam.Debuger
{
    /// <summary>
    /// Log front end over UnityEngine.Debug, and the debug console's command table: a typed line
    /// "name arg..." runs the command registered under name with the args and logs its answer.
    /// </summary>
    public static class TTDebuger
    {
        /// <summary>Off: Log is dropped; warnings and errors always pass.</summary>
        public static bool EnableLog = true;

        /// <summary>
        /// Each name maps to its callback and its description; the description is shown only in the
        /// list logged for an unknown command.
        /// </summary>
        static readonly Dictionary<string, KeyValuePair<Func<string[], object>, string>> commands =
            new Dictionary<string, KeyValuePair<Func<string[], object>, string>>();

        static string Text(object message, string customType)
        {
            // Concatenating with "" turns a null message into an empty string; Text("hi", "net")
            // gives "[net] hi".
            return string.IsNullOrEmpty(customType) ? message + "" : "[" + customType + "] " + message;
        }

        public static void Log(object message, string customType = null)
        {
            if (EnableLog) Debug.Log(Text(message, customType));
        }

        public static void Log(object message, string customType, Color color)
        {
            // Each colour channel (0 to 1) is scaled to 0 to 255 and printed as two hex digits, so
            // r=1, g=0.5, b=0 gives the Unity rich-text tag color=#FF7F00.
            if (EnableLog) Debug.Log(string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), Text(message, customType)));
        }

        public static void LogWarning(object message, string customType = null)
        {
            Debug.LogWarning(Text(message, customType));
        }

        public static void LogError(object message, string customType = null)
        {
            Debug.LogError(Text(message, customType));
        }

        public static void RegisterCommand(string command, Func<string[], object> callback, string describe)
        {
            // The indexer replaces an earlier command of the same name instead of throwing.
            commands[command] = new KeyValuePair<Func<string[], object>, string>(callback, describe);
        }

        public static void UnRegisterCommand(string command)
        {
            commands.Remove(command);
        }

        /// <summary>Runs a typed console line; an unknown name logs the command list. Returns the callback's answer.</summary>
        public static object RunCommand(string line)
        {
            // A null line becomes empty, and RemoveEmptyEntries keeps repeated spaces from
            // producing empty args.
            string[] words = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            KeyValuePair<Func<string[], object>, string> cmd;
            if (words.Length == 0 || !commands.TryGetValue(words[0], out cmd))
            {
                string list = "";
                foreach (var kv in commands) list += "\n" + kv.Key + " : " + kv.Value.Value;
                Debug.LogWarning("unknown command: " + line + list);
                return null;
            }
            try
            {
                // "give gold 10" gives args {"gold", "10"}.
                string[] args = new string[words.Length - 1];
                Array.Copy(words, 1, args, 0, args.Length);
                object result = cmd.Key(args);
                Debug.Log(words[0] + " : " + result);
                return result;
            }
            catch (Exception e)
            {
                // A throwing callback is logged and yields null, so the exception never reaches
                // the caller.
                Debug.LogError("command " + words[0] + " failed: " + e.Message);
                return null;
            }
        }
    }
}
