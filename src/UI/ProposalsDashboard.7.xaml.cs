using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using DataSets = SQLTables;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using PurchaseManager.DataStructures;
using Microsoft.Win32;



namespace PurchaseManager.UI
{
    /// <summary>
    /// This window is the higher level dashboard for the designer's proposals.
    /// </summary>
    public partial class ProposalsDashboard : Window
    {
        #region Member variables

        /// <summary>
        /// Static fields are shared by every instance of this window, so values set by one
        /// dashboard are seen by any other open one.
        /// </summary>
        private static string _TimeTableName = "Proposals.TimeData";
        private static string _CustomerFirstname = string.Empty;
        private static string _CustomerLastname = string.Empty;

        #endregion Member variables

        /// <summary>
        /// Static like the fields above, so the value persists across dashboard instances rather
        /// than resetting per window.
        /// </summary>
        private static double projectnameRepWidth = 0;

        /// <summary>
        /// This is a vault of all the proposals as they are available for display.
        /// </summary>
        private static Dictionary<string, DataSets.PurchaseVault> _ProposalVault =
            new Dictionary<string, DataSets.PurchaseVault>();

        /// <summary>
        /// Data structure storing the proposal source data.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ProposalDataSource =
            new Dictionary<string, Dictionary<string, string>>()
        {
            { "Proposals", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals" },
                    { "ProposalsExt", "ProposalsExt" },
                    { "Options", "Proposals.Options" },
                    { "Details", "Proposals.Details" },
                    { "AttachedFiles", "Proposals.AttachedFiles" },
                    { "KCDFiles", "Proposals.KCDFiles" },
                    { "KCD", "Proposals.Details.KCD"},
                    { "Hyperlinks", "Proposals.Hyperlinks" },
                    { "Notes", "Proposals.Notes" },
                    { "Index", "0" }
                }
            },
            { "Proposals.Saved", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals.Saved" },
                    { "ProposalsExt", "ProposalsExt.Saved" },
                    { "Options", "Proposals.Options.Saved" },
                    { "Details", "Proposals.Details.Saved" },
                    { "AttachedFiles", "Proposals.AttachedFiles.Saved" },
                    { "KCDFiles", "Proposals.KCDFiles.Saved" },
                    { "KCD", "Proposals.Details.KCD.Saved"},
                    { "Hyperlinks", "Proposals.Hyperlinks.Saved" },
                    { "Notes", "Proposals.Notes.Saved" },
                    { "Index", "1" }
                }
            }
        };

        /// <summary>
        /// Sequential layout keeps X then Y as two consecutive 32-bit ints, the field order a
        /// native POINT structure expects when marshalled; reordering or adding fields would break
        /// that match.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Win32Point
        {
            /// <summary>
            /// Field order matters for marshalling; X must stay before Y.
            /// </summary>
            public int X;
            public int Y;
        };
    }
}
