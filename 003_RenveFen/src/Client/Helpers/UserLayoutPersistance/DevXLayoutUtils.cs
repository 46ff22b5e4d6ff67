/*
 * Keeps grid layouts in two in-memory caches keyed by strings, and ties two of those keys to
 * persisted user settings. Saving serialises a grid view's layout to a stream. A key ending in
 * "_DEFAULT" is stored once as a baseline. Any other key replaces its cached stream and, for
 * "CommentsList" and "MappingList", is also copied into the user settings, which are then saved.
 * Restoring reads the cache first and falls back to the settings bytes; for a default key it also
 * resets the matching custom entry and setting. A default must be saved before it is restored.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Configuration;

namespace RenveFen.Client.Helpers.UserLayoutPersistance
{
    using GridView = DevExpress.XtraGrid.Views.Grid.GridView;
    public static class DevXLayoutUtils
    {
        private static readonly LoggerAdapter Log_trace1 = LogManagerAdapter.GetLogger(typeof(DevXLayoutUtils));
        /// <summary>
        /// Both caches are static and last for the whole process. Streams are stored by reference,
        /// so one MemoryStream can sit under a default key and its custom key at the same time.
        /// </summary>
        private static Dictionary<string, MemoryStream> _DefaultLayouts = new Dictionary<string, MemoryStream>();
        private static Dictionary<string, MemoryStream> _CustomLayouts = new Dictionary<string, MemoryStream>();

        // GridView.LayoutChanged record how the layout has changed.
        // Saving is done when the different UI elements save their layout
        public static void SaveRenveFenLayout(this GridView gridView, string key)
        {
            using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
            {
                try
                {
                    // After the layout is written, the stream's position is left at its end;
                    // readers seek back before use.
                    MemoryStream mergerLayoutStream = new MemoryStream();
                    gridView.SaveLayoutToStream(mergerLayoutStream);
                    writeStreamToSettings(mergerLayoutStream, key);
                }
                catch (Exception ex)
                {
                    Log_trace1.Error(ex);
                    throw;
                }
            }
        }
        private static void writeStreamToSettings(MemoryStream stream, string key)
        {
            using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
            {
                try
                {
                    // For defaults the first write wins: a later save under the same _DEFAULT key
                    // is dropped, which keeps the layout first captured as the baseline.
                    if (key.EndsWith("_DEFAULT"))
                    {
                        if (!_DefaultLayouts.ContainsKey(key))
                        {
                            _DefaultLayouts[key] = stream;
                        }
                    }
                    else
                    {
                        // Custom entries are always replaced. ToArray copies every byte regardless
                        // of the stream's position, so no seek is needed here.
                        _CustomLayouts[key] = stream;
                        switch(key)
                        {
                            case "CommentsList":
                                RenveFenUserSettingsManager.Instance.CurrentSettings.CommentsUILayout = stream.ToArray();
                                break;
                            case "MappingList":
                                RenveFenUserSettingsManager.Instance.CurrentSettings.MappingUILayout = stream.ToArray();
                                break;
                        }
                        // Settings are saved for every non-default key, including keys other than
                        // the two handled above.
                        RenveFenUserSettingsManager.Instance.SaveSettings();
                    }
                }
                catch (Exception ex)
                {
                    Log_trace1.Error(ex);
                    throw;
                }
            }
        }

        // GridView.LayoutChanged record how the layout has changed.
        // Restoring is done when the different UI elements restore their layout
        public static void RestoreRenveFenLayout(this GridView gridView, string key)
        {
            using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
            {
                try
                {
                    MemoryStream stream = readStreamFromSettings(key);
                    if(key.EndsWith("_DEFAULT"))
                    {
                        switch(key)
                        {
                            case "CommentsList_DEFAULT":
                                RenveFenUserSettingsManager.Instance.CurrentSettings.CommentsUILayout = stream.ToArray();
                                break;
                            case "MappingList_DEFAULT":
                                RenveFenUserSettingsManager.Instance.CurrentSettings.MappingUILayout = stream.ToArray();
                                break;
                        }
                        // Points the custom key at the default stream. For example,
                        // "CommentsList_DEFAULT" has 20 characters, and removing the 8-character
                        // suffix leaves "CommentsList". Later reads of that custom key then return
                        // the default.
                        _CustomLayouts[key.Substring(0, key.Length - "_DEFAULT".Length)] = stream;
                        RenveFenUserSettingsManager.Instance.SaveSettings();
                    }
                    // A null result, meaning no stored setting, or an empty stream leaves the
                    // grid's current layout untouched.
                    if (stream != null && stream.Length > 0)
                    {
                        // The position is at the end after a save or an earlier restore, and
                        // reading from there would yield no data.
                        stream.Seek(0, SeekOrigin.Begin);
                        gridView.RestoreLayoutFromStream(stream);
                    }


                }
                catch (Exception ex)
                {
                    Log_trace1.Error(ex);
                    throw;
                }
            }
        }
        private static MemoryStream readStreamFromSettings(string key)
        {
            using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
            {
                try
                {
                    MemoryStream result = new MemoryStream();
                    if(key.EndsWith("_DEFAULT"))
                    {
                        // The indexer is used here, so a default key that was never saved throws
                        // KeyNotFoundException, which is logged and rethrown.
                        result = _DefaultLayouts[key];
                    }
                    else
                    {
                        // A cached custom stream is returned as is, even if the settings hold
                        // newer bytes, because the cache is not refreshed from them.
                        if(_CustomLayouts.ContainsKey(key))
                        {
                            result = _CustomLayouts[key];
                            return result;
                        }

                        switch(key)
                        {
                            case "CommentsList":
                                if (RenveFenUserSettingsManager.Instance.CurrentSettings.CommentsUILayout is null)
                                {
                                    // With no saved setting, null is returned and nothing is
                                    // cached, so the next call checks the settings again.
                                    return null;
                                }
                                result = new MemoryStream(RenveFenUserSettingsManager.Instance.CurrentSettings.CommentsUILayout);
                                break;
                            case "MappingList":
                                if (RenveFenUserSettingsManager.Instance.CurrentSettings.MappingUILayout is null)
                                {
                                    return null;
                                }
                                result = new MemoryStream(RenveFenUserSettingsManager.Instance.CurrentSettings.MappingUILayout);
                                break;
                        }
                        // For a key that matches neither case, result is still the empty stream
                        // created above. It is cached, and a later restore skips it because its
                        // length is 0.
                        _CustomLayouts[key] = result;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Log_trace1.Error(ex);
                    throw;
                }
            }
        }
    }
}
