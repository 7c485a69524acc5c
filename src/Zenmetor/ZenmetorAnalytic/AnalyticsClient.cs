/*
 * Sends analytics events to a native session. Each typed Log method first checks its required
 * arguments. Then, under _lock, it fills the shared _data dictionary with the caller's userData
 * followed by fixed short keys, and passes it to platform.LogEvent. That method splits the pairs
 * into numeric and string groups and packs each group into zero-delimited buffers for one native
 * call. The constructor starts the native session, telling it whether this package's logger is at
 * debug level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenmetor.ZenmetorAnalytic {
    public class AnalyticsClient {
        /// <summary>
        /// Serializes the typed log methods of one instance, because they all fill the same _data
        /// dictionary.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Scratch dictionary reused by every typed log method. It is filled and emptied within one
        /// locked call, so it holds nothing between calls.
        /// </summary>
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>(9);

        /* These values match up with the WS service endpoints: http://aws.amazon.com/general/.
         * These values have to match the WS data enum in AnalyticsClientCore.h */
        public enum AWSRegion { Unknown = 0, USEast1, USWest1, USWest2, EUWest1, EUCentral1, APSoutheast1, APNortheast1, APSoutheast2, SAEast1, CNNorth1 };

        public AnalyticsClient(AWSRegion region, string accountId, string identityPoolId, string unauthRoleArn, string authRoleArn, string streamName, string appName, string environment) {
            Logger.Debug("Initializing for account: " + accountId);
            // Native debug logging is enabled only when this package's logger level is exactly
            // kLogLevelDebug.
            bool bDebugLog = Logger.GetLevel() == LoggerSingleton<Logger>.LogLevel.kLogLevelDebug;
            platform.StartSession(region, accountId, identityPoolId, unauthRoleArn, authRoleArn, bDebugLog, streamName, appName, environment);
        }

        /* Logs a custom event. Event may contain numeric key-value
         * pairs. This method may return BEFORE the event has been
         * delivered. */
        public void LogEvent(string name, string st1, string st2, string st3, int level, int val) {
            // With no dictionary, the native call receives null buffers and zero pair counts.
            platform.LogEvent(name, st1, st2, st3, level, val, null);
        }

        public void LogEvent(string name, string st1, string st2, string st3, int level, int val, Dictionary<string, object> data) {
            platform.LogEvent(name, st1, st2, st3, level, val, data);
        }

        public string GetUserID() {
            // Returns null if the native side returns a null pointer.
            return platform.GetUserID();
        }

        /* Configure heartbeat period in seconds. Setting to <= 0 disables the heartbeat. */
        public void SetHeartbeatPeriod(int seconds) {
            platform.SetHeartbeatPeriod(seconds);
        }

        public void LogIAP(int PriceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, object> userData) {
            // The exception carries no parameter name, so it does not say which of the three
            // arguments was null.
            if (productId == null || missionId == null || missionType == null) {
                throw new System.ArgumentNullException();
            }
            lock (_lock) {
                // Clearing first also discards leftovers from an earlier call that threw before
                // reaching its closing Clear, for example when a null value in userData made
                // platform.LogEvent throw.
                _data.Clear();
                if (userData != null) {
                    foreach (KeyValuePair<string, object> pair in userData) {
                        // Add cannot collide here because _data was just emptied and userData's
                        // own keys are unique.
                        _data.Add(pair.Key, pair.Value);
                    }
                }
                // The indexer overwrites, so fixed keys win over userData entries with the same
                // name. For example, userData {"hc": 5} with HCBalance 20 sends hc = 20.
                _data["hc"] = HCBalance;
                _data["sc"] = SCBalance;
                _data["mid"] = missionId;
                _data["mt"] = missionType;
                _data["iap_pack"] = productId;
                // A value of 0 means the time is unknown, so the "tig" key is omitted rather than
                // sent as zero.
                if (secondsInGame != 0) {
                    _data["tig"] = secondsInGame;
                }
                if (tier != null) {
                    _data["tier"] = tier;
                }
                // The event has no name, categories "IAP" and "IAP_SUCCESS", and the price in US
                // cents as its value.
                platform.LogEvent(null, "IAP", "IAP_SUCCESS", null, 0, PriceInUSCents, _data);
                // Revenue is reported as a separate native call after the event, using the same
                // cent amount.
                platform.TrackRevenue(PriceInUSCents);
                _data.Clear();
            }
        }

        public void LogTutorialStepComplete(string str2, string stepName, int stepNumber, int secondsInGame, Dictionary<string, object> userData) {
            if (stepName == null) {
                throw new System.ArgumentNullException("stepName");
            }
            lock (_lock) {
                _data.Clear();
                if (userData != null) {
                    foreach (KeyValuePair<string, object> pair in userData) {
                        _data.Add(pair.Key, pair.Value);
                    }
                }
                // "D3" pads to at least three digits. Step 7 named "Intro" gives "007_Intro", and
                // step 1234 gives "1234_Intro".
                _data["tid"] = stepNumber.ToString("D3") + "_" + stepName;
                if (secondsInGame != 0) {
                    _data["tig"] = secondsInGame;
                }
                // Here the step name becomes the event name and the step number goes into the
                // level field.
                platform.LogEvent(stepName, "PROG", str2, null, stepNumber, 0, _data);
                _data.Clear();
            }
        }

        public enum MissionResolution { MISSION_STARTED, MISSION_COMPLETED, MISSION_FAILED };

        public void LogMissionResolution(MissionResolution resolution, string failureReason, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, object> userData) {
            if (missionId == null || missionType == null) {
                throw new System.ArgumentNullException();
            }
            // A failure reason is required only for MISSION_FAILED. For the other resolutions it
            // may be null, and it is passed through as st3 either way.
            if (resolution == MissionResolution.MISSION_FAILED && failureReason == null) {
                throw new System.ArgumentNullException("failureReason");
            }
            lock (_lock) {
                _data.Clear();
                if (userData != null) {
                    foreach (KeyValuePair<string, object> pair in userData) {
                        _data.Add(pair.Key, pair.Value);
                    }
                }
                _data["hc"] = HCBalance;
                _data["sc"] = SCBalance;
                _data["mid"] = missionId;
                _data["mt"] = missionType;
                if (secondsInGame != 0) {
                    _data["tig"] = secondsInGame;
                }
                if (tier != null) {
                    _data["tier"] = tier;
                }
                // ToString("F") yields the member name, for example "MISSION_COMPLETED", as the
                // second category.
                platform.LogEvent(null, "PROG", resolution.ToString("F"), failureReason, 0, 0, _data);
                _data.Clear();
            }
        }

        public enum CurrencySinkType {
            HC_SINK,
            SC_SINK,
            TC_SINK
        }

        public void LogCurrencySink(int cost, CurrencySinkType currency, string thirdCurrencyName, string item, string itemCategory, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, object> userData) {
            if (item == null || itemCategory == null || missionId == null || missionType == null) {
                throw new System.ArgumentNullException();
            }
            // A currency name is required only for TC_SINK. If one is given for HC_SINK or
            // SC_SINK, it is still sent as "cur".
            if (currency == CurrencySinkType.TC_SINK && thirdCurrencyName == null) {
                throw new System.ArgumentNullException("thirdCurrencyName");
            }
            lock (_lock) {
                _data.Clear();
                if (userData != null) {
                    foreach (KeyValuePair<string, object> pair in userData) {
                        _data.Add(pair.Key, pair.Value);
                    }
                }
                _data["hc"] = HCBalance;
                _data["sc"] = SCBalance;
                _data["mid"] = missionId;
                _data["mt"] = missionType;
                _data["item"] = item;
                _data["item_category"] = itemCategory;
                if (secondsInGame != 0) {
                    _data["tig"] = secondsInGame;
                }
                if (thirdCurrencyName != null) {
                    _data["cur"] = thirdCurrencyName;
                }
                if (tier != null) {
                    _data["tier"] = tier;
                }
                // The second category is the sink name, such as "HC_SINK", and the cost is the
                // event value.
                platform.LogEvent(null, "ECO", currency.ToString("F"), null, 0, cost, _data);
                _data.Clear();
            }
        }

        public enum CurrencySourceType {
            HC_SOURCE,
            SC_SOURCE,
            TC_SOURCE
        }

        /// <summary>
        /// Mirrors LogCurrencySink, but records "source" and "source_type" instead of the item
        /// keys, and uses the *_SOURCE names as the category.
        /// </summary>
        public void LogCurrencySource(int cost, CurrencySourceType currency, string thirdCurrencyName, string source, string sourceType, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, object> userData) {
            if (source == null || sourceType == null || missionId == null || missionType == null) {
                throw new System.ArgumentNullException();
            }
            if (currency == CurrencySourceType.TC_SOURCE && thirdCurrencyName == null) {
                throw new System.ArgumentNullException("thirdCurrencyName");
            }
            lock (_lock) {
                _data.Clear();
                if (userData != null) {
                    foreach (KeyValuePair<string, object> pair in userData) {
                        _data.Add(pair.Key, pair.Value);
                    }
                }
                _data["hc"] = HCBalance;
                _data["sc"] = SCBalance;
                _data["mid"] = missionId;
                _data["mt"] = missionType;
                _data["source"] = source;
                _data["source_type"] = sourceType;
                if (secondsInGame != 0) {
                    _data["tig"] = secondsInGame;
                }
                if (thirdCurrencyName != null) {
                    _data["cur"] = thirdCurrencyName;
                }
                if (tier != null) {
                    _data["tier"] = tier;
                }
                // The second category is the source name, such as "SC_SOURCE", and cost carries
                // the amount gained.
                platform.LogEvent(null, "ECO", currency.ToString("F"), null, 0, cost, _data);
                _data.Clear();
            }
        }

        private class Logger : LoggerSingleton<Logger> {
            public Logger() {
                // Also used by the constructor to decide whether native debug logging is enabled.
                SetLoggerName("Package.ZenmetorAnalytic");
            }
        }

        private static class platform {

            /// <summary>
            /// "__Internal" resolves these functions from code linked into the app binary.
            /// </summary>
            private const string DLLIMPORT_NAME = "__Internal";

            [DllImport(DLLIMPORT_NAME, EntryPoint = "ZenmetorAnalytic_startSession")]
            private static extern void ZenmetorAnalytic_startSession(int region, string accountId, string identityPoolId, string unauthRoleArn, string authRoleArn, bool enableDebugLog, string streamName, string appName, string environment);

            [DllImport(DLLIMPORT_NAME, EntryPoint = "ZenmetorAnalytic_trackRevenue")]
            private static extern void ZenmetorAnalytic_trackRevenue(int val);

            /// <summary>
            /// Strings are passed as narrow char pointers. Each StringBuilder buffer holds several
            /// zero-terminated entries, and a separate count tells native code how many there are.
            /// </summary>
            [DllImport(DLLIMPORT_NAME, EntryPoint = "ZenmetorAnalytic_logEvent", CharSet = CharSet.Ansi)]
            private static extern void ZenmetorAnalytic_logEvent(string name, string st1, string st2, string st3, int level, int val,
                                                            StringBuilder stringKeys, StringBuilder stringValues, uint stringPairsCount,
                                                            StringBuilder numKeys, double[] values, uint numPairsCount);

            [DllImport(DLLIMPORT_NAME, EntryPoint = "ZenmetorAnalytic_getUserID")]
            private static extern System.IntPtr ZenmetorAnalytic_getUserID();

            [DllImport(DLLIMPORT_NAME, EntryPoint = "ZenmetorAnalytic_setHeartbeatPeriod")]
            private static extern void ZenmetorAnalytic_setHeartbeatPeriod(int seconds);

            /// <summary>
            /// These buffers are static and shared by every AnalyticsClient. Synchronized on the
            /// static LogEvent locks on the type, so only one call uses them at a time, while _lock
            /// guards only one instance's _data.
            /// </summary>
            private static readonly StringBuilder _stringKeys = new StringBuilder(128);
            private static readonly StringBuilder _stringValues = new StringBuilder(128);
            private static readonly StringBuilder _numKeys = new StringBuilder(128);
            private static readonly List<double> _numValues = new List<double>(10);

            public static void StartSession(AWSRegion region, string accountId, string identityPoolId, string unauthRoleArn, string authRoleArn, bool enableDebugLog, string streamName, string appName, string environment) {
                // The enum is sent as its integer value; see AWSRegion.
                ZenmetorAnalytic_startSession((int) region, accountId, identityPoolId, unauthRoleArn, authRoleArn, enableDebugLog, streamName, appName, environment);
            }

            public static void TrackRevenue(int val) {
                ZenmetorAnalytic_trackRevenue(val);
            }

            /* Serializes a dictionary of values that can be convert.ToDouble'd or that can be string'd.
             */
            [MethodImpl(MethodImplOptions.Synchronized)]
            public static void LogEvent(string name, string st1, string st2, string st3, int level, int val, Dictionary<string, object> data) {
                if (data != null) {
                    _numKeys.Remove(0, _numKeys.Length);
                    _numValues.Clear();
                    _stringKeys.Remove(0, _stringKeys.Length);
                    _stringValues.Remove(0, _stringValues.Length);
                    uint strPairsCount = 0;
                    foreach (KeyValuePair<string, object> pair in data) {
                        // Every value must be non-null, because GetType on a null value throws
                        // NullReferenceException.
                        Type type = pair.Value.GetType();
                        // Primitive numeric types such as int, long, float and double go to the
                        // numeric group. Bool, char, string, decimal and other types are sent as
                        // text. For example, {"hc": 20, "mid": "m1", "ok": true} gives numKeys
                        // "hc\0", values [20.0], stringKeys "mid\0ok\0", stringValues "m1\0True\0"
                        // and strPairsCount 2.
                        if (type.IsPrimitive && type != typeof(bool) && type != typeof(char)) {
                            // Each numeric key's position matches its value's index in _numValues,
                            // so native code pairs them by order.
                            _numKeys.Append(pair.Key).Append('\0'); // C++ val delimiter
                            _numValues.Add(Convert.ToDouble(pair.Value));
                        } else {
                            _stringKeys.Append(pair.Key).Append('\0'); // C++ val delimiter
                            _stringValues.Append(pair.Value.ToString()).Append('\0'); // C++ val delimiter
                            // String pairs need their own counter; the numeric count comes from
                            // the list size.
                            ++strPairsCount;
                        }
                    }
                    // An empty group is passed as a null buffer with count 0, so native code never
                    // receives an empty buffer.
                    ZenmetorAnalytic_logEvent(name, st1, st2, st3, level, val,
                                         _stringKeys.Length > 0 ? _stringKeys : null,
                                         _stringValues.Length > 0 ? _stringValues : null,
                                         strPairsCount,
                                         _numKeys.Length > 0 ? _numKeys : null,
                                         _numValues.Count > 0 ? _numValues.ToArray() : null,
                                         (uint)_numValues.Count);
                    // Emptying the buffers after the call as well as before means no event's text
                    // lingers into the next call.
                    _numKeys.Remove(0, _numKeys.Length);
                    _numValues.Clear();
                    _stringKeys.Remove(0, _stringKeys.Length);
                    _stringValues.Remove(0, _stringValues.Length);
                } else {
                    // The no-data path skips the buffers entirely and leaves them untouched.
                    ZenmetorAnalytic_logEvent(name, st1, st2, st3, level, val, null, null, 0,
                                         null, null, 0);
                }
            }

            public static string GetUserID() {
                // Returns null if the native side returns a null pointer.
                return Marshal.PtrToStringAnsi(ZenmetorAnalytic_getUserID());
            }

            public static void SetHeartbeatPeriod(int seconds) {
                // Per the comment on SetHeartbeatPeriod, a value of zero or less disables the
                // heartbeat; the value is passed unchanged.
                ZenmetorAnalytic_setHeartbeatPeriod(seconds);
            }
        }
    }
}
