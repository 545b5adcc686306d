/*
 * Runs a topmost WPF window that lists, edits, saves, deletes and exports the time entries of one
 * proposal, using static database helpers that read and write a department-specific time table and
 * the proposal notes. The constructor loads the notes and entries first. PopulateTimeData then
 * turns each entry into a 25-child horizontal StackPanel built by CreateTimeLine. Each edit
 * handler finds its sibling controls through control Tags or fixed child positions, then calls
 * UpdateSecondsAndFormattedTime to recompute that row's duration. Save and delete write to the
 * table in _TimeTableName, reload _TimeData from the database and refresh the count and total-time
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    public partial class TimerWindow : Window
    {
        /// <summary>
        /// The caller's object. The constructor writes the loaded notes and the entry dictionary
        /// onto it, so the caller sees them through the same reference.
        /// </summary>
        private DesignServicesData _DesignService = null;
        /// <summary>
        /// Entries as last loaded from the database. Rows added on screen are not in it until a
        /// save reloads it. The count label, the total-time label and the export all read from this
        /// dictionary, not from the rows.
        /// </summary>
        private Dictionary<int, ProposalsTimeData> _TimeData = new Dictionary<int, ProposalsTimeData>();
        /// <summary>
        /// Per window, so each window keeps the table its constructor chose.
        /// </summary>
        private string _TimeTableName = "Proposals.TimeData.Design";
        /// <summary>
        /// Server clock, read at open and again on each calendar pick. DateTb_TextChanged rejects
        /// years above its Year, and EndTimeTb_TextChanged builds fallback dates from it.
        /// </summary>
        private DateTime _ServerDateTime;
        /// <summary>
        /// Stroke colour of the vertical separators between the date, start-time, end-time and
        /// total groups of every row.
        /// </summary>
        private System.Windows.Media.Brush linebreakGray = GraphicsHelper.Converter.GetBrushFromHexString("#FFBABABA");

        #region SharedClass
        /// <summary>
        /// Supplies the current user's name and department. New rows show this user, and every
        /// saved record uses it.
        /// </summary>
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Notes from the notes table. A list of exactly two is read as internal notes, then
        /// distributor notes.
        /// </summary>
        private List<string> _Notes = new List<string>();
        #endregion

        #region TableDataSource
        // Proposals
        private static Dictionary<string, Dictionary<string, string>> ProposalDataSource = new Dictionary<string, Dictionary<string, string>>
        {
            { "Proposals", new Dictionary<string, string>
            {
                { "Proposals", "Proposals" },
                { "Options", "Proposals.Options" },
                { "Details", "Proposals.Details" },
                { "AttachedFiles", "Proposals.AttachedFiles" },
                { "KCDFiles", "Proposals.KCDFiles" },
                { "KCD", "Proposals.Details.KCD" },
                { "Hyperlinks", "Proposals.Hyperlinks" },
                { "Notes", "Proposals.Notes" },
                { "Index", "0" }
            } },
            { "Proposals.Saved", new Dictionary<string, string>
            {
                { "Proposals", "Proposals.Saved" },
                { "Options", "Proposals.Options.Saved" },
                { "Details", "Proposals.Details.Saved" },
                { "AttachedFiles", "Proposals.AttachedFiles.Saved" },
                { "KCDFiles", "Proposals.KCDFiles.Saved" },
                { "KCD", "Proposals.Details.KCD.Saved" },
                { "Hyperlinks", "Proposals.Hyperlinks.Saved" },
                { "Notes", "Proposals.Notes.Saved" },
                { "Index", "1" }
            } }            
        };
        #endregion

        /// <summary>
        /// Load order matters here. Notes are fetched first, then _TimeTableName is chosen from
        /// dept, and only then are entries read from that table and rows built. Building rows
        /// earlier would read the default Design table whatever dept says.
        /// </summary>
        public TimerWindow(MainWindow mw, DesignServicesData ds, TimeDataEnum dept)
        {
            // Must run before anything below, because the rest reads and writes controls defined
            // in the XAML, such as InternalNotesTb and the template controls.
            InitializeComponent();

            _MainWindow = mw;
            _DesignService = ds;

            // Times the notes fetch, including any retry delay, and writes the elapsed seconds,
            // rounded to two places, to the console.
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            // The notes table name comes from the live "Proposals" set of ProposalDataSource,
            // keyed by the proposal number of ds.
            _Notes = GALMELIN_Operations.GetProposalNotesByPurchaseID(ProposalDataSource["Proposals"]["Notes"], _DesignService.ProposalNum);
            // A null list is retried once after a delay. If it is still null, the window opens
            // with the notes already on ds.
            if (_Notes == null)
            {
                // Waits before the single retry, so a failing first call makes the window slower
                // to open.
                Utilities.Utilities.ThreadDelay();
                _Notes = GALMELIN_Operations.GetProposalNotesByPurchaseID(ProposalDataSource["Proposals"]["Notes"], _DesignService.ProposalNum) ?? new List<string>();
            }
            timer.Stop();
            double durationOne = Math.Round(timer.Elapsed.TotalSeconds, 2);
            Console.WriteLine(string.Format("GetProposalNotesByPurchaseID took {0} seconds", durationOne.ToString()));

            // Only a two-element list replaces the notes on ds. Index 0 becomes InternalNotes and
            // index 1 DistributorNotes; lists of any other length leave both fields unchanged.
            if(_Notes.Count == 2)
            {
                _DesignService.InternalNotes = _Notes[0];
                _DesignService.DistributorNotes = _Notes[1];
            }
            // Only the internal notes are shown and editable in this window. SaveAndCloseBtn_Click
            // writes this box back to the notes table.
            InternalNotesTb.Text = _DesignService.InternalNotes;

            // _TimeTableName belongs to this window only. A department that matches no case keeps
            // the Design table.
            switch (dept)
            {
                // Design and Graphics each map to their own table. The name chosen here is passed
                // unchanged to every read, create, update and delete call in this window.
                case TimeDataEnum.Design:
                    _TimeTableName = "Proposals.TimeData.Design";
                    break;
                case TimeDataEnum.Graphics:
                    _TimeTableName = "Proposals.TimeData.Gfx";
                    break;
                default:
                    break;
            }
            
            // Keeps the window above non-topmost windows. Message boxes raised from its handlers
            // appear over it.
            this.Topmost = true;
            // The year limit for date entry comes from the server clock, not the local machine.
            _ServerDateTime = GALMELIN_Operations.GetSQLServerTime();
            // The template controls whose properties CreateTimeLine copies are not shown as a row
            // of their own.
            TimeTemplateStack.Visibility = Visibility.Collapsed;

            // Header text such as "[123] Example" for project number 123 and project name Example.
            ProjectHeaderTb.Text = string.Format("[{0}] {1}", ds.ProjectNumber, ds.ProjectName);
            // Must follow the table switch, since the loader reads _TimeTableName. It also fills
            // the entry count and total-time labels.
            _TimeData = GetTimeDataForProposal(ds); //Dictionary<int, ProposalsTimeData>
            // ds and this window now share one dictionary instance until a save or delete replaces
            // _TimeData with a reloaded one.
            _DesignService.TimeData = _TimeData;
            // Builds one row per loaded entry.
            PopulateTimeData();
        }

        #region TimeData
        /// <summary>
        /// Reads the entries for the proposal from _TimeTableName, retrying once on null, and
        /// updates the count and total labels as a side effect. An empty dictionary gives a count
        /// of "0" and an empty total label.
        /// </summary>
        private Dictionary<int, ProposalsTimeData> GetTimeDataForProposal(DesignServicesData ds)
        {
            Dictionary<int, ProposalsTimeData> result = new Dictionary<int, ProposalsTimeData>();

            // Measures the fetch, including any retry delay, for the console message below.
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            result = GALMELIN_Operations.GetTimeDataForProposal(_TimeTableName, _DesignService.ProposalNum);
            // A null dictionary is retried once after a delay. If it is still null, the window
            // opens with no entries.
            if (result == null)
            {
                Utilities.Utilities.ThreadDelay();
                result = GALMELIN_Operations.GetTimeDataForProposal(_TimeTableName, _DesignService.ProposalNum) ?? new Dictionary<int, ProposalsTimeData>();
            }
            timer.Stop();
            double durationOne = Math.Round(timer.Elapsed.TotalSeconds, 2);
            Console.WriteLine(string.Format("GetTimeDataForProposal took {0} seconds", durationOne.ToString()));

            // Shows the number of loaded entries. For example, three entries show "3".
            TimelineCountTb.Text = result.Count.ToString();

            // Sums every entry's seconds and formats the sum, so 3725 seconds shows "1 hour, 2
            // minutes, 5 seconds".
            double totalSeconds = GetTotalSecondsFromProposalTimeData(result);
            TotalProjectTimeTb.Text = GetFormattedProjectTime(totalSeconds);

            return result;
        }
        /// <summary>
        /// Turns a second count into words in three bands: under a minute, under an hour, and the
        /// rest. Zero gives an empty string. Any count of 1 or less, zero included, takes the
        /// singular unit word.
        /// </summary>
        private string GetFormattedProjectTime(double TotalSeconds)
        {
            string result = string.Empty;

            if (TotalSeconds == 0)
            {
                result = string.Empty;
            }
            else if (TotalSeconds > 0 && TotalSeconds < 60)
            {
                string sec = Convert.ToDouble(TotalSeconds) <= 1 ? "second" : "seconds";
                result = string.Format("{0} {1}", TotalSeconds, sec);
            }
            else if (TotalSeconds >= 60 && TotalSeconds < 3600)
            {
                // Whole minutes and leftover seconds are both truncated. For example, 125 gives "2
                // minutes, 5 seconds".
                string minutes = Math.Truncate(TotalSeconds / 60).ToString();
                string seconds = Math.Truncate(TotalSeconds % 60).ToString();

                string min = Convert.ToDouble(minutes) <= 1 ? "minute" : "minutes";
                string sec = Convert.ToDouble(seconds) <= 1 ? "second" : "seconds";
                result = string.Format("{0} {1}, {2} {3}", minutes, min, seconds, sec);
            }
            else
            {
                double hours = Math.Truncate(TotalSeconds / 3600);
                // Minutes come from what remains after whole hours, and seconds are rounded. Trace
                // for 3725: hours 1, minutesDouble 125/60 = 2.0833, minutes 2, seconds
                // round(0.0833 * 60) = 5, giving "1 hour, 2 minutes, 5 seconds".
                double minutesDouble = (TotalSeconds - (hours * 3600)) / 60;
                double minuteAsDouble = Math.Truncate(minutesDouble);
                double secondsAsDouble = Math.Round((minutesDouble - minuteAsDouble) * 60, 0);

                string hour = Convert.ToDouble(hours) <= 1 ? "hour" : "hours";
                string minute = Convert.ToDouble(minuteAsDouble) <= 1 ? "minute" : "minutes";
                string second = Convert.ToDouble(secondsAsDouble) <= 1 ? "second" : "seconds";
                result = string.Format("{0} {1}, {2} {3}, {4} {5}", hours, hour, minuteAsDouble, minute, secondsAsDouble, second);
            }

            return result;
        }
        /// <summary>
        /// Maps a login name to a display name from a fixed table. Several logins can map to the
        /// same display name. A login not in the table is returned unchanged, and matching is
        /// case-sensitive because the dictionary uses the default string comparer.
        /// </summary>
        private string GetMemberNameFromUserName(string Username)
        {
            string Name = Username;
            Dictionary<string, string> memberNames = new Dictionary<string, string>()
            {
                {"AlexD2", "Alex Morgan"},
                {"Alex.Asus", "Alex Morgan"},
                {"Alex.Test", "Alex Morgan"},
                {"Alex.Morgan", "Alex Morgan"},
                {"Ben.Carter", "Ben Carter"},
                {"Clara.Diaz", "Clara Diaz"},
                {"Dan.Ellis", "Dan Ellis"},
                {"Evan.Fisher", "Evan Fisher"},
                {"Frank.Gray", "Frank Gray"},
                {"Gary.Hale", "Gary Hale"},
                {"Henry.IrwinLT", "Henry Irwin"},
                {"Ian.Jensen", "Ian Jensen"},
                {"Jack.KellerGFX", "Jack Keller"}
            };
            if (memberNames.ContainsKey(Username))
                Name = memberNames[Username];

            return Name;
        }
        /// <summary>
        /// Sums TimeSeconds over every entry. An empty dictionary gives 0, which
        /// GetFormattedProjectTime renders as an empty label.
        /// </summary>
        private double GetTotalSecondsFromProposalTimeData(Dictionary<int, ProposalsTimeData> timeData)
        {
            double result = 0;

            foreach (ProposalsTimeData project in timeData.Values)
            {
                result += project.TimeSeconds;
            }

            return result;
        }
        /// <summary>
        /// Same sum over a list. An empty list gives 0.
        /// </summary>
        private double GetTotalSecondsFromProposalTimeData(List<ProposalsTimeData> timeData)
        {
            double result = 0;

            foreach (ProposalsTimeData project in timeData)
            {
                result += project.TimeSeconds;
            }

            return result;
        }
        /// <summary>
        /// Rebuilds every row from _TimeData in the dictionary's enumeration order. Any unsaved
        /// rows already in the stack are discarded.
        /// </summary>
        private void PopulateTimeData()
        {
            TimeLineItemStack.Children.Clear();
            foreach (ProposalsTimeData timeline in _TimeData.Values)
            {
                // Each row is a fresh control tree. No row shares controls with another.
                TimeLineItemStack.Children.Add(CreateTimeLine(timeline));
            }
        }
        /// <summary>
        /// Builds one row as a horizontal StackPanel whose 25 children sit at fixed positions.
        /// Child 0 is the ID, 1 the user, 2-4 the start month/day/year, 6-8 the start h/m/s, 9 the
        /// start AM/PM, 11-13 the end date, 15-17 the end h/m/s, 18 the end AM/PM, 20 the seconds,
        /// 21 the formatted time, 22 the calendar button, 23 save and 24 delete. Children 5, 10, 14
        /// and 19 are separator lines. GetLineItemObjects, GetSaveBtnFromStackPanel,
        /// GetIDFromStackPanel and the calendar handler all index by these positions.
        /// </summary>
        private StackPanel CreateTimeLine(ProposalsTimeData timeline)
        {
            // Create the container.
            StackPanel HStack = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 3, 0, 0),
                Tag = timeline
            };

            // Create the ID textbox.
            var tempTextbox = new TextBox
            {
                Text = timeline.ID != -1 ? timeline.ID.ToString() : "---",
                Width = IDTb1.Width,
                Margin = IDTb1.Margin,
                Padding = IDTb1.Padding,
                Foreground = IDTb1.Foreground,
                Background = IDTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = IDTb1.HorizontalContentAlignment,
                VerticalContentAlignment = IDTb1.VerticalContentAlignment,
                FontWeight = IDTb1.FontWeight,
                FontSize = IDTb1.FontSize,
                IsHitTestVisible = IDTb1.IsHitTestVisible,
                IsReadOnly = IDTb1.IsReadOnly,
                IsTabStop = IDTb1.IsTabStop
            };
            // Child 0 shows "---" for ID -1. GetIDFromStackPanel turns "---" back into -1, which
            // makes SaveBtn_Click create a record rather than update one.
            HStack.Children.Add(tempTextbox);

            // Create the UserName textbox.
            TextBox UserNameTextbox = new TextBox
            {
                Text = timeline.UserName == string.Empty ? _MainWindow.UserInformation.User_Name : timeline.UserName,
                Width = UserNameTb1.Width,
                Margin = UserNameTb1.Margin,
                Padding = UserNameTb1.Padding,
                Foreground = UserNameTb1.Foreground,
                Background = UserNameTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = UserNameTb1.HorizontalContentAlignment,
                VerticalContentAlignment = UserNameTb1.VerticalContentAlignment,
                FontWeight = UserNameTb1.FontWeight,
                FontSize = UserNameTb1.FontSize,
                IsHitTestVisible = UserNameTb1.IsHitTestVisible,
                IsReadOnly = UserNameTb1.IsReadOnly,
                IsTabStop = UserNameTb1.IsTabStop
            };
            // Child 1. An empty stored user name shows the current user instead. SaveBtn_Click
            // does not read this box.
            HStack.Children.Add(UserNameTextbox);

            // Create the StartMonth textbox.
            TextBox StartMonthTextbox = new TextBox
            {
                Text = timeline.StartMonth,
                Width = StartMonthTb1.Width,
                Margin = StartMonthTb1.Margin,
                Foreground = StartMonthTb1.Foreground,
                Background = StartMonthTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartMonthTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartMonthTb1.VerticalContentAlignment,
                FontWeight = StartMonthTb1.FontWeight,
                FontSize = StartMonthTb1.FontSize,
                IsHitTestVisible = StartMonthTb1.IsHitTestVisible,
                IsReadOnly = StartMonthTb1.IsReadOnly,
                IsTabStop = StartMonthTb1.IsTabStop,
                Tag = "MONTH"
            };
            // The "MONTH" tag selects the range check in DateTb_TextChanged. The day and year
            // boxes use "DAY" and "YEAR" the same way.
            StartMonthTextbox.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(StartMonthTextbox);

            // Create the StartDay textbox.
            TextBox StartDayTextbox = new TextBox
            {
                Text = timeline.StartDay,
                Width = StartDayTb1.Width,
                Margin = StartDayTb1.Margin,
                Foreground = StartDayTb1.Foreground,
                Background = StartDayTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartDayTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartDayTb1.VerticalContentAlignment,
                FontWeight = StartDayTb1.FontWeight,
                FontSize = StartDayTb1.FontSize,
                IsHitTestVisible = StartDayTb1.IsHitTestVisible,
                IsReadOnly = StartDayTb1.IsReadOnly,
                IsTabStop = StartDayTb1.IsTabStop,
                Tag = "DAY"
            };
            StartDayTextbox.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(StartDayTextbox);

            // Create the StartYear textbox.
            TextBox StartYearTextbox = new TextBox
            {
                Text = timeline.StartYear,
                Width = StartYearTb1.Width,
                Margin = StartYearTb1.Margin,
                Foreground = StartYearTb1.Foreground,
                Background = StartYearTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartYearTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartYearTb1.VerticalContentAlignment,
                FontWeight = StartYearTb1.FontWeight,
                FontSize = StartYearTb1.FontSize,
                IsHitTestVisible = StartYearTb1.IsHitTestVisible,
                IsReadOnly = StartYearTb1.IsReadOnly,
                IsTabStop = StartYearTb1.IsTabStop,
                Tag = "YEAR"
            };
            StartYearTextbox.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(StartYearTextbox);
            // The separators take child slots of their own, which is why the start time begins at
            // index 6 and not 5.
            HStack.Children.Add(CreateVerticalLineBreaker(linebreakGray, 2, 0, 0, 0, 26, new Thickness(6, 0, 0, 0)));

            // Create the start time AM/PM button.
            Button StartAMPM = new Button
            {
                Content = timeline.StartAMPM != "" ? timeline.StartAMPM : "PM",
                FontFamily = StartAMPMBtn1.FontFamily,
                FontWeight = StartAMPMBtn1.FontWeight,
                FontSize = StartAMPMBtn1.FontSize,
                Width = StartAMPMBtn1.Width,
                Height = StartAMPMBtn1.Height,
                Style = StartAMPMBtn1.Style,
                Margin = StartAMPMBtn1.Margin
            };
            // The start AM/PM button is created before the hour box so the start time boxes can
            // hold it in their Tags. It is added to the row only after the seconds box, which puts
            // it at index 9.
            StartAMPM.Click += AMPMBtn_Click;

            // Create the StartTime Hours textbox.
            TextBox StartHours = new TextBox
            {
                Text = timeline.StartHour,
                Width = StartHoursTb1.Width,
                Margin = StartHoursTb1.Margin,
                Foreground = StartHoursTb1.Foreground,
                Background = StartHoursTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartHoursTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartHoursTb1.VerticalContentAlignment,
                FontWeight = StartHoursTb1.FontWeight,
                FontSize = StartHoursTb1.FontSize,
                IsHitTestVisible = StartHoursTb1.IsHitTestVisible,
                IsReadOnly = StartHoursTb1.IsReadOnly,
                IsTabStop = StartHoursTb1.IsTabStop,
                Tag = new List<Object>
                {
                    "HOURS",
                    StartAMPM
                }
            };
            // Start time boxes carry [label, start AM/PM button]. TimeTb_TextChanged reads the
            // label to pick a range rule, and it sets the button when 12 is typed as the hour.
            StartHours.TextChanged += TimeTb_TextChanged;
            HStack.Children.Add(StartHours);

            // Create the StartTime Minutes textbox.
            TextBox StartMinutes = new TextBox
            {
                Text = timeline.StartMinute,
                Width = StartMinutesTb1.Width,
                Margin = StartMinutesTb1.Margin,
                Foreground = StartMinutesTb1.Foreground,
                Background = StartMinutesTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartMinutesTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartMinutesTb1.VerticalContentAlignment,
                FontWeight = StartMinutesTb1.FontWeight,
                FontSize = StartMinutesTb1.FontSize,
                IsHitTestVisible = StartMinutesTb1.IsHitTestVisible,
                IsReadOnly = StartMinutesTb1.IsReadOnly,
                IsTabStop = StartMinutesTb1.IsTabStop,
                Tag = new List<Object>
                {
                    "MINUTES",
                    StartAMPM
                }
            };
            // Same Tag shape as the hour box. Only the label differs.
            StartMinutes.TextChanged += TimeTb_TextChanged;
            HStack.Children.Add(StartMinutes);

            // Create the StartTime Seconds textbox.
            TextBox StartSeconds = new TextBox
            {
                Text = timeline.StartSecond,
                Width = StartSecondsTb1.Width,
                Margin = StartSecondsTb1.Margin,
                Foreground = StartSecondsTb1.Foreground,
                Background = StartSecondsTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = StartSecondsTb1.HorizontalContentAlignment,
                VerticalContentAlignment = StartSecondsTb1.VerticalContentAlignment,
                FontWeight = StartSecondsTb1.FontWeight,
                FontSize = StartSecondsTb1.FontSize,
                IsHitTestVisible = StartSecondsTb1.IsHitTestVisible,
                IsReadOnly = StartSecondsTb1.IsReadOnly,
                IsTabStop = StartSecondsTb1.IsTabStop,
                Tag = new List<Object>
                {
                    "SECONDS",
                    StartAMPM
                }
            };
            // Same Tag shape as the hour box. Only the label differs.
            StartSeconds.TextChanged += TimeTb_TextChanged;
            HStack.Children.Add(StartSeconds);
            // The start AM/PM button goes after the seconds box, at child index 9.
            HStack.Children.Add(StartAMPM);
            // Separator at index 10, before the end date.
            HStack.Children.Add(CreateVerticalLineBreaker(linebreakGray, 2, 0, 0, 0, 26, new Thickness(6, 0, 0, 0)));

            // Create the EndMonth textbox.
            TextBox EndMonthTextbox = new TextBox
            {
                Text = timeline.EndMonth,
                Width = EndMonthTb1.Width,
                Margin = EndMonthTb1.Margin,
                Foreground = EndMonthTb1.Foreground,
                Background = EndMonthTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndMonthTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndMonthTb1.VerticalContentAlignment,
                FontWeight = EndMonthTb1.FontWeight,
                FontSize = EndMonthTb1.FontSize,
                IsHitTestVisible = EndMonthTb1.IsHitTestVisible,
                IsReadOnly = EndMonthTb1.IsReadOnly,
                IsTabStop = EndMonthTb1.IsTabStop,
                Tag = "MONTH"
            };
            EndMonthTextbox.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(EndMonthTextbox);

            // Create the EndDay textbox.
            TextBox EndDay = new TextBox
            {
                Text = timeline.EndDay,
                Width = EndDayTb1.Width,
                Margin = EndDayTb1.Margin,
                Foreground = EndDayTb1.Foreground,
                Background = EndDayTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndDayTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndDayTb1.VerticalContentAlignment,
                FontWeight = EndDayTb1.FontWeight,
                FontSize = EndDayTb1.FontSize,
                IsHitTestVisible = EndDayTb1.IsHitTestVisible,
                IsReadOnly = EndDayTb1.IsReadOnly,
                IsTabStop = EndDayTb1.IsTabStop,
                Tag = "DAY"
            };
            EndDay.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(EndDay);

            // Create the EndYear textbox.
            TextBox EndYearTextbox = new TextBox
            {
                Text = timeline.EndYear,
                Width = EndYearTb1.Width,
                Margin = EndYearTb1.Margin,
                Foreground = EndYearTb1.Foreground,
                Background = EndYearTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndYearTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndYearTb1.VerticalContentAlignment,
                FontWeight = EndYearTb1.FontWeight,
                FontSize = EndYearTb1.FontSize,
                IsHitTestVisible = EndYearTb1.IsHitTestVisible,
                IsReadOnly = EndYearTb1.IsReadOnly,
                IsTabStop = EndYearTb1.IsTabStop,
                Tag = "YEAR"
            };
            EndYearTextbox.TextChanged += DateTb_TextChanged;
            HStack.Children.Add(EndYearTextbox);
            // Separator at index 14, before the end time.
            HStack.Children.Add(CreateVerticalLineBreaker(linebreakGray, 2, 0, 0, 0, 26, new Thickness(6, 0, 0, 0)));

            // Create the End AMPM button.
            Button EndAMPM = new Button
            {
                Content = timeline.EndAMPM != "" ? timeline.EndAMPM : "PM",
                FontFamily = EndAMPMBtn1.FontFamily,
                FontWeight = EndAMPMBtn1.FontWeight,
                FontSize = EndAMPMBtn1.FontSize,
                Width = EndAMPMBtn1.Width,
                Height = EndAMPMBtn1.Height,
                Style = EndAMPMBtn1.Style,
                Margin = EndAMPMBtn1.Margin
            };
            // Defaults to "PM" when the stored value is empty, the same as the start button.
            EndAMPM.Click += AMPMBtn_Click;

            // Create the EndTime Hours textbox.
            TextBox EndHours = new TextBox
            {
                Text = timeline.EndHour,
                Width = EndHoursTb1.Width,
                Margin = EndHoursTb1.Margin,
                Foreground = EndHoursTb1.Foreground,
                Background = EndHoursTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndHoursTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndHoursTb1.VerticalContentAlignment,
                FontWeight = EndHoursTb1.FontWeight,
                FontSize = EndHoursTb1.FontSize,
                IsHitTestVisible = EndHoursTb1.IsHitTestVisible,
                IsReadOnly = EndHoursTb1.IsReadOnly,
                IsTabStop = EndHoursTb1.IsTabStop
            };
            // End time boxes use EndTimeTb_TextChanged. Their Tags are assigned further down, once
            // every control those Tags reference exists.
            EndHours.TextChanged += EndTimeTb_TextChanged;

            // Create the EndTime Minutes textbox.
            TextBox EndMinutes = new TextBox
            {
                Text = timeline.EndMinute,
                Width = EndMinutesTb1.Width,
                Margin = EndMinutesTb1.Margin,
                Foreground = EndMinutesTb1.Foreground,
                Background = EndMinutesTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndMinutesTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndMinutesTb1.VerticalContentAlignment,
                FontWeight = EndMinutesTb1.FontWeight,
                FontSize = EndMinutesTb1.FontSize,
                IsHitTestVisible = EndMinutesTb1.IsHitTestVisible,
                IsReadOnly = EndMinutesTb1.IsReadOnly,
                IsTabStop = EndMinutesTb1.IsTabStop
            };
            EndMinutes.TextChanged += EndTimeTb_TextChanged;

            // Create the EndTime Seconds textbox.
            TextBox EndSeconds = new TextBox
            {
                Text = timeline.EndSecond,
                Width = EndSecondsTb1.Width,
                Margin = EndSecondsTb1.Margin,
                Foreground = EndSecondsTb1.Foreground,
                Background = EndSecondsTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = EndSecondsTb1.HorizontalContentAlignment,
                VerticalContentAlignment = EndSecondsTb1.VerticalContentAlignment,
                FontWeight = EndSecondsTb1.FontWeight,
                FontSize = EndSecondsTb1.FontSize,
                IsHitTestVisible = EndSecondsTb1.IsHitTestVisible,
                IsReadOnly = EndSecondsTb1.IsReadOnly,
                IsTabStop = EndSecondsTb1.IsTabStop
            };
            EndSeconds.TextChanged += EndTimeTb_TextChanged;

            // End time Tag layout as indexed by EndTimeTb_TextChanged: 0 the label, 1 the start
            // AM/PM, 2 the end AM/PM, 3-5 the start h/m/s, 6-8 the end h/m/s, 9-11 the start date
            // and 12-14 the end date. The three lists differ only in the label.
            EndHours.Tag = new List<Object>
            {
                "HOURS",
                StartAMPM,
                EndAMPM,
                StartHours,
                StartMinutes,
                StartSeconds,
                EndHours,
                EndMinutes,
                EndSeconds,
                StartMonthTextbox,
                StartDayTextbox,
                StartYearTextbox,
                EndMonthTextbox,
                EndDay,
                EndYearTextbox
            };
            // End hours at child index 15, followed by minutes at 16 and seconds at 17.
            HStack.Children.Add(EndHours);
            EndMinutes.Tag = new List<Object>
            {
                "MINUTES",
                StartAMPM,
                EndAMPM,
                StartHours,
                StartMinutes,
                StartSeconds,
                EndHours,
                EndMinutes,
                EndSeconds,
                StartMonthTextbox,
                StartDayTextbox,
                StartYearTextbox,
                EndMonthTextbox,
                EndDay,
                EndYearTextbox
            };
            HStack.Children.Add(EndMinutes);
            EndSeconds.Tag = new List<Object>
            {
                "SECONDS",
                StartAMPM,
                EndAMPM,
                StartHours,
                StartMinutes,
                StartSeconds,
                EndHours,
                EndMinutes,
                EndSeconds,
                StartMonthTextbox,
                StartDayTextbox,
                StartYearTextbox,
                EndMonthTextbox,
                EndDay,
                EndYearTextbox
            };
            HStack.Children.Add(EndSeconds);
            // End AM/PM at child index 18, then a separator at 19.
            HStack.Children.Add(EndAMPM);
            HStack.Children.Add(CreateVerticalLineBreaker(linebreakGray, 2, 0, 0, 0, 26, new Thickness(6, 0, 0, 0)));

            // Create the TimeSeconds text box.
            TextBox TimeSeconds = new TextBox
            {
                Text = timeline.TimeSeconds.ToString(),
                Width = TimeSecondsTb1.Width,
                Margin = TimeSecondsTb1.Margin,
                Foreground = TimeSecondsTb1.Foreground,
                Background = TimeSecondsTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = TimeSecondsTb1.HorizontalContentAlignment,
                VerticalContentAlignment = TimeSecondsTb1.VerticalContentAlignment,
                FontWeight = TimeSecondsTb1.FontWeight,
                FontSize = TimeSecondsTb1.FontSize,
                IsHitTestVisible = TimeSecondsTb1.IsHitTestVisible,
                IsReadOnly = TimeSecondsTb1.IsReadOnly,
                IsTabStop = TimeSecondsTb1.IsTabStop
            };
            // Child 20 shows the stored seconds, including 0. GetLineItemObjects parses this box,
            // and its value is what SaveBtn_Click saves as the duration.
            HStack.Children.Add(TimeSeconds);

            // Create the Formatted Date Time textbox.
            TextBox FormattedDateTime = new TextBox
            {
                Text = timeline.TimeFormatted != "0" ? timeline.TimeFormatted : string.Empty,
                Width = FormattedDateTimeTb1.Width,
                Margin = FormattedDateTimeTb1.Margin,
                Foreground = FormattedDateTimeTb1.Foreground,
                Background = FormattedDateTimeTb1.Background,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = FormattedDateTimeTb1.HorizontalContentAlignment,
                VerticalContentAlignment = FormattedDateTimeTb1.VerticalContentAlignment,
                FontWeight = FormattedDateTimeTb1.FontWeight,
                FontSize = FormattedDateTimeTb1.FontSize,
                IsHitTestVisible = FormattedDateTimeTb1.IsHitTestVisible,
                IsReadOnly = FormattedDateTimeTb1.IsReadOnly,
                IsTabStop = FormattedDateTimeTb1.IsTabStop
            };
            // Child 21. A stored formatted value of "0" is shown as empty.
            HStack.Children.Add(FormattedDateTime);

            // Create the calendar menu button.
            Button DateTimeContextMenuBtn = new Button
            {
                Content = TodayBtn1.Content,
                FontFamily = TodayBtn1.FontFamily,
                FontWeight = TodayBtn1.FontWeight,
                FontSize = TodayBtn1.FontSize,
                Width = TodayBtn1.Width,
                Height = TodayBtn1.Height,
                Style = TodayBtn1.Style,
                Margin = TodayBtn1.Margin,
                ToolTip = string.Format("Insert today's date and current time\nin the Start Date and Start Time fields.\n(Right-Click to copy to End Date/Time)"),
                Tag = HStack
            };
            // A left click shows or hides the shared calendar for this row. The right-click menu
            // built below holds the copy and clear actions. The button's Tag is the row, which
            // TodayBtn_Click hands on to the calendar.
            DateTimeContextMenuBtn.Click += TodayBtn_Click;
            // Each menu item's Tag lists the controls it acts on, in the exact order its handler
            // indexes them. Keep the Tag and the handler in step when changing either.
            ContextMenu ctxtMn = new ContextMenu();
            MenuItem tempMnItm = new MenuItem
            {
                Header = "Copy Date Start > End",
                Tag = new List<Object>
                {
                    StartMonthTextbox,
                    StartDayTextbox,
                    StartYearTextbox,
                    EndMonthTextbox,
                    EndDay,
                    EndYearTextbox
                }
            };
            // Tag order: start month/day/year at 0-2 and end month/day/year at 3-5.
            tempMnItm.Click += CopyToEndDate_Click;
            ctxtMn.Items.Add(tempMnItm);
            MenuItem tempMnItm2 = new MenuItem
            {
                Header = "Copy Time Start > End",
                Tag = new List<Object>
                {
                    StartHours,
                    StartMinutes,
                    StartSeconds,
                    StartAMPM,
                    EndHours,
                    EndMinutes,
                    EndSeconds,
                    EndAMPM
                }
            };
            // Tag order: start h/m/s at 0-2, start AM/PM at 3, end h/m/s at 4-6 and end AM/PM at
            // 7.
            tempMnItm2.Click += CopyToEndTime_Click;
            ctxtMn.Items.Add(tempMnItm2);
            ctxtMn.Items.Add(new Separator());
            MenuItem tempMnItm3 = new MenuItem
            {
                Header = "Copy Date/Time Start > End",
                Tag = new List<Object>
                {
                    StartMonthTextbox,
                    StartDayTextbox,
                    StartYearTextbox,
                    EndMonthTextbox,
                    EndDay,
                    EndYearTextbox,
                    StartHours,
                    StartMinutes,
                    StartSeconds,
                    StartAMPM,
                    EndHours,
                    EndMinutes,
                    EndSeconds,
                    EndAMPM
                }
            };
            // Tag order: start date 0-2, end date 3-5, start time 6-8, start AM/PM 9, end time
            // 10-12 and end AM/PM 13, as CopyToEndTimeDate_Click indexes them.
            tempMnItm3.Click += CopyToEndTimeDate_Click;
            ctxtMn.Items.Add(tempMnItm3);
            ctxtMn.Items.Add(new Separator());

            MenuItem tempMnItm4 = new MenuItem
            {
                Header = "Clear Start Date",
                Tag = new List<Object>
                {
                    StartMonthTextbox,
                    StartDayTextbox,
                    StartYearTextbox
                }
            };
            // The clear items list date boxes before time boxes and put the AM/PM button last,
            // matching the ctrls indexes in their handlers.
            tempMnItm4.Click += ClearStartDate_Click;
            ctxtMn.Items.Add(tempMnItm4);
            MenuItem tempMnItm5 = new MenuItem
            {
                Header = "Clear Start Time",
                Tag = new List<Object>
                {
                    StartHours,
                    StartMinutes,
                    StartSeconds,
                    StartAMPM
                }
            };
            tempMnItm5.Click += ClearStartTime_Click;
            ctxtMn.Items.Add(tempMnItm5);
            MenuItem tempMnItm6 = new MenuItem
            {
                Header = "Clear Start Date/Time",
                Tag = new List<Object>
                {
                    StartMonthTextbox,
                    StartDayTextbox,
                    StartYearTextbox,
                    StartHours,
                    StartMinutes,
                    StartSeconds,
                    StartAMPM
                }
            };
            // Tag order: the date at 0-2, the time at 3-5 and the AM/PM button at 6.
            tempMnItm6.Click += ClearStartDateTime_Click;
            ctxtMn.Items.Add(tempMnItm6);
            ctxtMn.Items.Add(new Separator());

            MenuItem tempMnItm7 = new MenuItem
            {
                Header = "Clear End Date",
                Tag = new List<Object>
                {
                    EndMonthTextbox,
                    EndDay,
                    EndYearTextbox
                }
            };
            tempMnItm7.Click += ClearEndDate_Click;
            ctxtMn.Items.Add(tempMnItm7);
            MenuItem tempMnItm8 = new MenuItem
            {
                Header = "Clear End Time",
                Tag = new List<Object>
                {
                    EndHours,
                    EndMinutes,
                    EndSeconds,
                    EndAMPM
                }
            };
            tempMnItm8.Click += ClearEndTime_Click;
            ctxtMn.Items.Add(tempMnItm8);
            MenuItem tempMnItm9 = new MenuItem
            {
                Header = "Clear End Date/Time",
                Tag = new List<Object>
                {
                    EndMonthTextbox,
                    EndDay,
                    EndYearTextbox,
                    EndHours,
                    EndMinutes,
                    EndSeconds,
                    EndAMPM
                }
            };
            // Same layout as the start date/time clear, using the end controls.
            tempMnItm9.Click += ClearEndDateTime_Click;
            ctxtMn.Items.Add(tempMnItm9);

            // Attaching the menu to the calendar button makes right-click on that button open it.
            DateTimeContextMenuBtn.ContextMenu = ctxtMn;
            HStack.Children.Add(DateTimeContextMenuBtn);

            // Create the save button.
            Button SaveTimeBtn = new Button
            {
                Content = SaveTimeBtn1.Content,
                FontFamily = SaveTimeBtn1.FontFamily,
                FontWeight = SaveTimeBtn1.FontWeight,
                FontSize = SaveTimeBtn1.FontSize,
                Width = SaveTimeBtn1.Width,
                Height = SaveTimeBtn1.Height,
                Style = SaveTimeBtn1.Style,
                Margin = new Thickness(5, 0, 0, 0),
                ToolTip = string.Format("Save the time entry"),
                Tag = HStack
            };
            // The save and delete buttons also carry the row in their Tag. SaveAndCloseBtn_Click
            // finds the save button at index 23 and calls this handler directly.
            SaveTimeBtn.Click += SaveBtn_Click;
            HStack.Children.Add(SaveTimeBtn);

            // Create the delete button.
            Button DeleteBtn = new Button
            {
                Content = DeletePartBtn1.Content,
                FontFamily = DeletePartBtn1.FontFamily,
                FontWeight = DeletePartBtn1.FontWeight,
                FontSize = DeletePartBtn1.FontSize,
                Width = DeletePartBtn1.Width,
                Height = DeletePartBtn1.Height,
                Style = DeletePartBtn1.Style,
                Margin = DeletePartBtn1.Margin,
                ToolTip = string.Format("Delete the time entry"),
                Tag = HStack
            };
            // The delete handler reads the record ID from the row's own Tag, not from the ID box.
            DeleteBtn.Click += DeleteBtn_Click;
            HStack.Children.Add(DeleteBtn);

            // The row's Tag still holds the ProposalsTimeData it was built from, and nothing in
            // this window updates that object after a save.
            return HStack;
        }

        /// <summary>
        /// Empties the three start date boxes with DateTb_TextChanged detached, so the assignments
        /// do not each trigger validation and a recalculation. One recalculation runs after the
        /// handlers are back.
        /// </summary>
        private void ClearStartDate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartMonthTextbox = ctrls[0] as TextBox;
                TextBox StartDayTextbox = ctrls[1] as TextBox;
                TextBox StartYearTextbox = ctrls[2] as TextBox;

                StartMonthTextbox.TextChanged -= DateTb_TextChanged;
                StartDayTextbox.TextChanged -= DateTb_TextChanged;
                StartYearTextbox.TextChanged -= DateTb_TextChanged;
                StartMonthTextbox.Text = string.Empty;
                StartDayTextbox.Text = string.Empty;
                StartYearTextbox.Text = string.Empty;
                StartMonthTextbox.TextChanged += DateTb_TextChanged;
                StartDayTextbox.TextChanged += DateTb_TextChanged;
                StartYearTextbox.TextChanged += DateTb_TextChanged;

                // Every box in the list shares the same parent, the row StackPanel, so any of them
                // can supply it.
                UpdateSecondsAndFormattedTime(StartMonthTextbox.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Empties the start time boxes and resets the AM/PM button to "PM", the same default
        /// CreateTimeLine uses for an empty value. The time handlers stay detached during the
        /// writes.
        /// </summary>
        private void ClearStartTime_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartHours = ctrls[0] as TextBox;
                TextBox StartMinutes = ctrls[1] as TextBox;
                TextBox StartSeconds = ctrls[2] as TextBox;
                Button StartAMPM = ctrls[3] as Button;

                // The start boxes use TimeTb_TextChanged, so that is the handler removed and
                // re-added here.
                StartHours.TextChanged -= TimeTb_TextChanged;
                StartMinutes.TextChanged -= TimeTb_TextChanged;
                StartSeconds.TextChanged -= TimeTb_TextChanged;
                StartAMPM.Click -= AMPMBtn_Click;
                StartHours.Text = string.Empty;
                StartMinutes.Text = string.Empty;
                StartSeconds.Text = string.Empty;
                StartAMPM.Content = "PM";
                StartHours.TextChanged += TimeTb_TextChanged;
                StartMinutes.TextChanged += TimeTb_TextChanged;
                StartSeconds.TextChanged += TimeTb_TextChanged;
                StartAMPM.Click += AMPMBtn_Click;

                // Recomputing with empty start hours, minutes and seconds leaves the row at 0
                // seconds unless both minutes or both seconds are still nonzero... no recompute
                // branch depends on the cleared values being present beyond the gate in
                // UpdateSecondsAndFormattedTime.
                UpdateSecondsAndFormattedTime(StartHours.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Clears the whole start moment at once. The date handlers are detached before the time
        /// handlers, and every handler is reattached before the single recalculation.
        /// </summary>
        private void ClearStartDateTime_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartMonthTextbox = ctrls[0] as TextBox;
                TextBox StartDayTextbox = ctrls[1] as TextBox;
                TextBox StartYearTextbox = ctrls[2] as TextBox;
                TextBox StartHours = ctrls[3] as TextBox;
                TextBox StartMinutes = ctrls[4] as TextBox;
                TextBox StartSeconds = ctrls[5] as TextBox;
                Button StartAMPM = ctrls[6] as Button;

                StartMonthTextbox.TextChanged -= DateTb_TextChanged;
                StartDayTextbox.TextChanged -= DateTb_TextChanged;
                StartYearTextbox.TextChanged -= DateTb_TextChanged;
                StartMonthTextbox.Text = string.Empty;
                StartDayTextbox.Text = string.Empty;
                StartYearTextbox.Text = string.Empty;

                StartHours.TextChanged -= TimeTb_TextChanged;
                StartMinutes.TextChanged -= TimeTb_TextChanged;
                StartSeconds.TextChanged -= TimeTb_TextChanged;
                StartAMPM.Click -= AMPMBtn_Click;
                StartHours.Text = string.Empty;
                StartMinutes.Text = string.Empty;
                StartSeconds.Text = string.Empty;
                StartAMPM.Content = "PM";

                StartMonthTextbox.TextChanged += DateTb_TextChanged;
                StartDayTextbox.TextChanged += DateTb_TextChanged;
                StartYearTextbox.TextChanged += DateTb_TextChanged;
                StartHours.TextChanged += TimeTb_TextChanged;
                StartMinutes.TextChanged += TimeTb_TextChanged;
                StartSeconds.TextChanged += TimeTb_TextChanged;
                StartAMPM.Click += AMPMBtn_Click;

                UpdateSecondsAndFormattedTime(StartMonthTextbox.Parent as StackPanel);
            }
        }

        /// <summary>
        /// Mirror of the start date clear for the end date boxes.
        /// </summary>
        private void ClearEndDate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox EndMonthTextbox = ctrls[0] as TextBox;
                TextBox EndDay = ctrls[1] as TextBox;
                TextBox EndYearTextbox = ctrls[2] as TextBox;

                EndMonthTextbox.TextChanged -= DateTb_TextChanged;
                EndDay.TextChanged -= DateTb_TextChanged;
                EndYearTextbox.TextChanged -= DateTb_TextChanged;
                EndMonthTextbox.Text = string.Empty;
                EndDay.Text = string.Empty;
                EndYearTextbox.Text = string.Empty;
                EndMonthTextbox.TextChanged += DateTb_TextChanged;
                EndDay.TextChanged += DateTb_TextChanged;
                EndYearTextbox.TextChanged += DateTb_TextChanged;

                UpdateSecondsAndFormattedTime(EndMonthTextbox.Parent as StackPanel);
            }
        }
        /// <summary>
        /// The end time boxes use EndTimeTb_TextChanged, so that is the handler detached here, not
        /// TimeTb_TextChanged.
        /// </summary>
        private void ClearEndTime_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox EndHours = ctrls[0] as TextBox;
                TextBox EndMinutes = ctrls[1] as TextBox;
                TextBox EndSeconds = ctrls[2] as TextBox;
                Button EndAMPM = ctrls[3] as Button;

                EndHours.TextChanged -= EndTimeTb_TextChanged;
                EndMinutes.TextChanged -= EndTimeTb_TextChanged;
                EndSeconds.TextChanged -= EndTimeTb_TextChanged;
                EndAMPM.Click -= AMPMBtn_Click;
                EndHours.Text = string.Empty;
                EndMinutes.Text = string.Empty;
                EndSeconds.Text = string.Empty;
                EndAMPM.Content = "PM";
                EndHours.TextChanged += EndTimeTb_TextChanged;
                EndMinutes.TextChanged += EndTimeTb_TextChanged;
                EndSeconds.TextChanged += EndTimeTb_TextChanged;
                EndAMPM.Click += AMPMBtn_Click;

                UpdateSecondsAndFormattedTime(EndHours.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Clears the whole end moment. All seven detachments happen before any write, and all
        /// reattachments happen after the last one.
        /// </summary>
        private void ClearEndDateTime_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox EndMonthTextbox = ctrls[0] as TextBox;
                TextBox EndDay = ctrls[1] as TextBox;
                TextBox EndYearTextbox = ctrls[2] as TextBox;
                TextBox EndHours = ctrls[3] as TextBox;
                TextBox EndMinutes = ctrls[4] as TextBox;
                TextBox EndSeconds = ctrls[5] as TextBox;
                Button EndAMPM = ctrls[6] as Button;

                EndMonthTextbox.TextChanged -= DateTb_TextChanged;
                EndDay.TextChanged -= DateTb_TextChanged;
                EndYearTextbox.TextChanged -= DateTb_TextChanged;
                EndHours.TextChanged -= EndTimeTb_TextChanged;
                EndMinutes.TextChanged -= EndTimeTb_TextChanged;
                EndSeconds.TextChanged -= EndTimeTb_TextChanged;
                EndAMPM.Click -= AMPMBtn_Click;

                EndMonthTextbox.Text = string.Empty;
                EndDay.Text = string.Empty;
                EndYearTextbox.Text = string.Empty;
                EndHours.Text = string.Empty;
                EndMinutes.Text = string.Empty;
                EndSeconds.Text = string.Empty;
                EndAMPM.Content = "PM";

                EndMonthTextbox.TextChanged += DateTb_TextChanged;
                EndDay.TextChanged += DateTb_TextChanged;
                EndYearTextbox.TextChanged += DateTb_TextChanged;
                EndHours.TextChanged += EndTimeTb_TextChanged;
                EndMinutes.TextChanged += EndTimeTb_TextChanged;
                EndSeconds.TextChanged += EndTimeTb_TextChanged;
                EndAMPM.Click += AMPMBtn_Click;

                UpdateSecondsAndFormattedTime(EndMonthTextbox.Parent as StackPanel);
            }
        }

        /// <summary>
        /// Flips between "PM" and "AM", and any other content becomes "PM". The flip changes the
        /// 24-hour conversion, for example moving 3 AM to 3 PM takes the hour from 3 to 15, so the
        /// row is recomputed.
        /// </summary>
        private void AMPMBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button myBtn = (sender as Button);

                if (myBtn.Content.ToString() == "PM")
                {
                    myBtn.Content = "AM";
                }
                else
                {
                    myBtn.Content = "PM";
                }

                UpdateSecondsAndFormattedTime(myBtn.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Copies the whole start moment onto the end. The two moments become equal, so the
        /// following recalculation gives 0 seconds until the end is edited.
        /// </summary>
        private void CopyToEndTimeDate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartMonthTextbox = ctrls[0] as TextBox;
                TextBox StartDayTextbox = ctrls[1] as TextBox;
                TextBox StartYearTextbox = ctrls[2] as TextBox;
                TextBox EndMonthTextbox = ctrls[3] as TextBox;
                TextBox EndDay = ctrls[4] as TextBox;
                TextBox EndYearTextbox = ctrls[5] as TextBox;
                TextBox StartHoursTb = ctrls[6] as TextBox;
                TextBox StartMinutesTb = ctrls[7] as TextBox;
                TextBox StartSecondsTb = ctrls[8] as TextBox;
                Button StartAMPMBtn = ctrls[9] as Button;
                TextBox EndHoursTb = ctrls[10] as TextBox;
                TextBox EndMinutesTb = ctrls[11] as TextBox;
                TextBox EndSecondsTb = ctrls[12] as TextBox;
                Button EndAMPMBtn = ctrls[13] as Button;

                // The end handlers are off during the copy, so the copied text is not checked
                // again. Empty or partial start values are copied as they are.
                EndMonthTextbox.TextChanged -= DateTb_TextChanged;
                EndDay.TextChanged -= DateTb_TextChanged;
                EndYearTextbox.TextChanged -= DateTb_TextChanged;
                EndHoursTb.TextChanged -= EndTimeTb_TextChanged;
                EndMinutesTb.TextChanged -= EndTimeTb_TextChanged;
                EndSecondsTb.TextChanged -= EndTimeTb_TextChanged;
                EndAMPMBtn.Click -= AMPMBtn_Click;

                EndMonthTextbox.Text = StartMonthTextbox.Text;
                EndDay.Text = StartDayTextbox.Text;
                EndYearTextbox.Text = StartYearTextbox.Text;
                EndHoursTb.Text = StartHoursTb.Text;
                EndMinutesTb.Text = StartMinutesTb.Text;
                EndSecondsTb.Text = StartSecondsTb.Text;
                EndAMPMBtn.Content = StartAMPMBtn.Content;

                EndMonthTextbox.TextChanged += DateTb_TextChanged;
                EndDay.TextChanged += DateTb_TextChanged;
                EndYearTextbox.TextChanged += DateTb_TextChanged;
                EndHoursTb.TextChanged += EndTimeTb_TextChanged;
                EndMinutesTb.TextChanged += EndTimeTb_TextChanged;
                EndSecondsTb.TextChanged += EndTimeTb_TextChanged;
                EndAMPMBtn.Click += AMPMBtn_Click;

                // The parent of StartYearTextbox is the same row that owns the end controls.
                UpdateSecondsAndFormattedTime(StartYearTextbox.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Copies only the three end time boxes and the end AM/PM. The dates stay as they are.
        /// </summary>
        private void CopyToEndTime_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartHoursTb = ctrls[0] as TextBox;
                TextBox StartMinutesTb = ctrls[1] as TextBox;
                TextBox StartSecondsTb = ctrls[2] as TextBox;
                Button StartAMPMBtn = ctrls[3] as Button;
                TextBox EndHoursTb = ctrls[4] as TextBox;
                TextBox EndMinutesTb = ctrls[5] as TextBox;
                TextBox EndSecondsTb = ctrls[6] as TextBox;
                Button EndAMPMBtn = ctrls[7] as Button;

                EndHoursTb.TextChanged -= EndTimeTb_TextChanged;
                EndMinutesTb.TextChanged -= EndTimeTb_TextChanged;
                EndSecondsTb.TextChanged -= EndTimeTb_TextChanged;
                EndAMPMBtn.Click -= AMPMBtn_Click;

                EndHoursTb.Text = StartHoursTb.Text;
                EndMinutesTb.Text = StartMinutesTb.Text;
                EndSecondsTb.Text = StartSecondsTb.Text;
                EndAMPMBtn.Content = StartAMPMBtn.Content;

                EndHoursTb.TextChanged += EndTimeTb_TextChanged;
                EndMinutesTb.TextChanged += EndTimeTb_TextChanged;
                EndSecondsTb.TextChanged += EndTimeTb_TextChanged;
                EndAMPMBtn.Click += AMPMBtn_Click;

                UpdateSecondsAndFormattedTime(StartHoursTb.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Copies only the end date boxes. The times and AM/PM buttons stay as they are.
        /// </summary>
        private void CopyToEndDate_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag != null && (sender as MenuItem).Tag is List<Object>)
            {
                List<Object> ctrls = (sender as MenuItem).Tag as List<Object>;

                TextBox StartMonthTextbox = ctrls[0] as TextBox;
                TextBox StartDayTextbox = ctrls[1] as TextBox;
                TextBox StartYearTextbox = ctrls[2] as TextBox;
                TextBox EndMonthTextbox = ctrls[3] as TextBox;
                TextBox EndDay = ctrls[4] as TextBox;
                TextBox EndYearTextbox = ctrls[5] as TextBox;

                EndMonthTextbox.TextChanged -= DateTb_TextChanged;
                EndDay.TextChanged -= DateTb_TextChanged;
                EndYearTextbox.TextChanged -= DateTb_TextChanged;

                EndMonthTextbox.Text = StartMonthTextbox.Text;
                EndDay.Text = StartDayTextbox.Text;
                EndYearTextbox.Text = StartYearTextbox.Text;

                EndMonthTextbox.TextChanged += DateTb_TextChanged;
                EndDay.TextChanged += DateTb_TextChanged;
                EndYearTextbox.TextChanged += DateTb_TextChanged;

                UpdateSecondsAndFormattedTime(StartYearTextbox.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Points the one shared calendar at this row by copying the row into the calendar's Tag,
        /// then shows or hides the calendar. Nothing is written to the row until a date is picked
        /// in DateSelect_Calendar_SelectedDatesChanged.
        /// </summary>
        private void TodayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                // Toggle Visibility
                DateSelect_Calendar.Tag = ((Button)sender).Tag;
                // Only the Collapsed and Visible states are handled. A Hidden calendar is left
                // hidden.
                if (DateSelect_Calendar.Visibility == System.Windows.Visibility.Collapsed)
                    DateSelect_Calendar.Visibility = System.Windows.Visibility.Visible;
                else if (DateSelect_Calendar.Visibility == System.Windows.Visibility.Visible)
                    DateSelect_Calendar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Fills the start date from the picked day and the start time from the server clock, then
        /// clears the selection and hides the calendar. It runs only when the current culture name
        /// is en-US in any letter case. In other cultures the pick is ignored and the calendar
        /// stays open.
        /// </summary>
        private void DateSelect_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar && (sender as System.Windows.Controls.Calendar).Tag != null)
            {
                // These placeholder boxes stand in until the row's controls are fetched. They are
                // replaced only when the row has the 25-child layout from CreateTimeLine.
                TextBox StartMonthTextbox = new TextBox(),
                        StartDayTextbox = new TextBox(),
                        StartYearTextbox = new TextBox(),
                        StartHoursTb = new TextBox(),
                        StartMinutesTb = new TextBox(),
                        StartSecondsTb = new TextBox(),
                        EndMonthTextbox = new TextBox(),
                        EndDay = new TextBox(),
                        EndYearTextbox = new TextBox();
                Button StartAMPMBtn = new Button();
                StackPanel sender_stack = (sender as System.Windows.Controls.Calendar).Tag as StackPanel;
                // Uses the same child positions as GetLineItemObjects.
                if (sender_stack.Children.Count == 25)
                {
                    StartMonthTextbox = (sender_stack.Children[2] as TextBox);
                    StartDayTextbox = (sender_stack.Children[3] as TextBox);
                    StartYearTextbox = (sender_stack.Children[4] as TextBox);
                    StartHoursTb = (sender_stack.Children[6] as TextBox);
                    StartMinutesTb = (sender_stack.Children[7] as TextBox);
                    StartSecondsTb = (sender_stack.Children[8] as TextBox);
                    StartAMPMBtn = (sender_stack.Children[9] as Button);
                    EndMonthTextbox = (sender_stack.Children[11] as TextBox);
                    EndDay = (sender_stack.Children[12] as TextBox);
                    EndYearTextbox = (sender_stack.Children[13] as TextBox);
                }
                CultureInfo ciCurr = CultureInfo.CurrentCulture;
                System.Windows.Controls.Calendar tempCal = sender as System.Windows.Controls.Calendar;
                if (ciCurr.ToString().ToUpper() == "EN-US")
                {
                    try
                    {
                        // The cast throws when SelectedDate is null. In that case the catch logs
                        // the message, and the clear and hide steps after it do not run.
                        DateTime selectedDate = (DateTime)tempCal.SelectedDate;

                        // Text in any of the nine date and time boxes, the end date included, asks
                        // for confirmation before writing. A row with all nine boxes empty is
                        // filled without asking.
                        bool TextboxesHaveText = false;
                        List<TextBox> tb_list = new List<TextBox>();
                        tb_list.Add(StartMonthTextbox);
                        tb_list.Add(StartDayTextbox);
                        tb_list.Add(StartYearTextbox);
                        tb_list.Add(EndMonthTextbox);
                        tb_list.Add(EndDay);
                        tb_list.Add(EndYearTextbox);
                        tb_list.Add(StartHoursTb);
                        tb_list.Add(StartMinutesTb);
                        tb_list.Add(StartSecondsTb);
                        foreach (TextBox tb in tb_list)
                        {
                            if (tb.Text != string.Empty)
                            {
                                TextboxesHaveText = true;
                                break;
                            }
                        }

                        // Defaults to Yes when nothing would be overwritten, and to No until the
                        // user answers otherwise.
                        MessageBoxResult dialogResult = !TextboxesHaveText ? MessageBoxResult.Yes :  MessageBoxResult.No ;

                        if (TextboxesHaveText)
                            dialogResult = System.Windows.MessageBox.Show(string.Format("Write over Start Date and Time?"), "Confirm Overwrite", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            // The handlers are detached so the six writes below are not validated
                            // and recalculated one by one.
                            StartMonthTextbox.TextChanged -= DateTb_TextChanged;
                            StartDayTextbox.TextChanged -= DateTb_TextChanged;
                            StartYearTextbox.TextChanged -= DateTb_TextChanged;
                            StartHoursTb.TextChanged -= TimeTb_TextChanged;
                            StartMinutesTb.TextChanged -= TimeTb_TextChanged;
                            StartAMPMBtn.Click -= AMPMBtn_Click;

                            // Month and day are written without leading zeros. For example, the
                            // fifth month and the seventh day give "5" and "7".
                            StartMonthTextbox.Text = selectedDate.Month.ToString();
                            StartDayTextbox.Text = selectedDate.Day.ToString();
                            StartYearTextbox.Text = selectedDate.Year.ToString();

                            // Refreshes the shared server time, which also moves the year limit
                            // that DateTb_TextChanged enforces.
                            _ServerDateTime = GALMELIN_Operations.GetSQLServerTime();

                            // Converts the server hour to 12-hour form. For example, hour 15 gives
                            // "3" with "PM", and hour 9 gives "9" with "AM".
                            if (_ServerDateTime.Hour >= 12)
                            {
                                StartHoursTb.Text = (_ServerDateTime.Hour - 12).ToString();
                                StartAMPMBtn.Content = "PM";
                            }
                            else
                            {
                                StartHoursTb.Text = _ServerDateTime.Hour.ToString();
                                StartAMPMBtn.Content = "AM";
                            }
                            StartMinutesTb.Text = _ServerDateTime.Minute.ToString();
                            StartSecondsTb.Text = _ServerDateTime.Second.ToString();

                            StartMonthTextbox.TextChanged += DateTb_TextChanged;
                            StartDayTextbox.TextChanged += DateTb_TextChanged;
                            StartYearTextbox.TextChanged += DateTb_TextChanged;
                            StartHoursTb.TextChanged += TimeTb_TextChanged;
                            StartMinutesTb.TextChanged += TimeTb_TextChanged;
                            StartAMPMBtn.Click += AMPMBtn_Click;

                            // A single recalculation runs after the handlers are reattached.
                            UpdateSecondsAndFormattedTime(StartMonthTextbox.Parent as StackPanel);
                        }

                        // The selection is cleared with this handler detached, so the clear does
                        // not run this method again. Clearing also lets the same day fire the
                        // event if it is picked next time.
                        tempCal.SelectedDatesChanged -= DateSelect_Calendar_SelectedDatesChanged;
                        tempCal.SelectedDates.Clear();
                        tempCal.SelectedDatesChanged += DateSelect_Calendar_SelectedDatesChanged;
                        tempCal.Visibility = Visibility.Collapsed;
                    }
                    catch(Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Checks one date part on each change and then recomputes the row. Text that does not
        /// parse counts as 0, so letters or an empty box fail the month and day checks and leave
        /// the box empty.
        /// </summary>
        private void DateTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox TxtBox = (sender as TextBox);
                int result;
                int.TryParse(TxtBox.Text.Trim(), out result);
                string tagStr = TxtBox.Tag.ToString().ToUpper();
                switch (tagStr)
                {
                    case "MONTH":
                        // Month must be 1-12. Typing "13" empties the box, which raises this
                        // handler again with empty text that stays empty.
                        if (result < 1 || result > 12)
                        {
                            TxtBox.Text = string.Empty;
                        }
                        break;
                    case "DAY":
                        // Day is only checked against 1-31, not against the month. A day such as
                        // 30 in month 2 passes here, and the DateTime built in
                        // UpdateSecondsAndFormattedTime then fails inside its catch, leaving the
                        // duration at 0.
                        if (result < 1 || result > 31)
                        {
                            TxtBox.Text = string.Empty;
                        }
                        break;
                    case "YEAR":
                        // A fifth character is cut off and the caret moved to the end. A parsed
                        // year above _ServerDateTime.Year then empties the box, while partial
                        // years such as "20" pass because they are smaller.
                        if (TxtBox.Text.Length > 4)
                        {
                            TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                            TxtBox.SelectionStart = TxtBox.Text.Length;
                            TxtBox.SelectionLength = 0;
                        }
                        if(result > _ServerDateTime.Year)
                        {
                            TxtBox.Text = string.Empty;
                        }
                        break;
                    default:
                        break;
                }
                // Recomputes after every change, whether or not the text was accepted.
                UpdateSecondsAndFormattedTime(TxtBox.Parent as StackPanel);
            }
        }
        /// <summary>
        /// Checks a start time part as it is typed. An out-of-range value loses its last character
        /// rather than the whole text. The handler is detached around each rewrite so the rewrite
        /// is not checked again.
        /// </summary>
        private void TimeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox TxtBox = (sender as TextBox);
                int result;
                int.TryParse(TxtBox.Text.Trim(), out result);
                if (TxtBox.Tag is List<Object>)
                {
                    List<Object> ctrls = TxtBox.Tag as List<Object>;
                    // ctrls[0] is the label that picks the rule, and ctrls[1] is the start AM/PM
                    // button.
                    string tagStr = ctrls[0].ToString().ToUpper();
                    Button AMPMBtn = ctrls[1] as Button;
                    switch (tagStr)
                    {
                        case "HOURS":
                            // Empty text parses to 0 but has no character to drop. "00" and
                            // non-numbers such as "1a" lose their last character, and anything
                            // above 12 is cut, so "13" becomes "1".
                            if (result == 0 && TxtBox.Text != "0" || result < 0 || result > 12)
                            {
                                TxtBox.TextChanged -= TimeTb_TextChanged;
                                if (TxtBox.Text.Length >= 1)
                                    TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                TxtBox.SelectionStart = TxtBox.Text.Length;
                                TxtBox.SelectionLength = 0;
                                TxtBox.TextChanged += TimeTb_TextChanged;
                            }
                            else if (result >= 12)
                            {
                                TxtBox.TextChanged -= TimeTb_TextChanged;
                                if (result > 12)
                                {
                                    result -= 12;
                                    AMPMBtn.Content = "PM";
                                }
                                else
                                {
                                    AMPMBtn.Content = "AM";
                                }
                                TxtBox.Text = result.ToString();
                                TxtBox.SelectionStart = TxtBox.Text.Length;
                                TxtBox.SelectionLength = 0;
                                TxtBox.TextChanged += TimeTb_TextChanged;
                            }
                            break;
                        case "MINUTES":
                            // Minutes must be 0-59. "00" is kept as a two-digit zero, "60" becomes
                            // "6" and an empty box is left as it is.
                            if ((result == 0 && TxtBox.Text != "0" || result < 0) || result > 59)
                            {
                                if (TxtBox.Text != "00")
                                {
                                    TxtBox.TextChanged -= TimeTb_TextChanged;
                                    if (TxtBox.Text.Length >= 1)
                                        TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                    TxtBox.SelectionStart = TxtBox.Text.Length;
                                    TxtBox.SelectionLength = 0;
                                    TxtBox.TextChanged += TimeTb_TextChanged;
                                }
                            }
                            break;
                        case "SECONDS":
                            // Same rule as minutes: 0-59, with "00" kept.
                            if ((result == 0 && TxtBox.Text != "0" || result < 0) || result > 59)
                            {
                                if (TxtBox.Text != "00")
                                {
                                    TxtBox.TextChanged -= TimeTb_TextChanged;
                                    if (TxtBox.Text.Length >= 1)
                                        TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                    TxtBox.SelectionStart = TxtBox.Text.Length;
                                    TxtBox.SelectionLength = 0;
                                    TxtBox.TextChanged += TimeTb_TextChanged;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Runs only when the box's Tag is the label-and-button list that
                    // CreateTimeLine assigns.
                    UpdateSecondsAndFormattedTime(TxtBox.Parent as StackPanel);
                }
            }
        }
        /// <summary>
        /// Checks end time parts with the same digit rules as TimeTb_TextChanged, without the step
        /// that sets AM when 12 is typed. Every exception raised inside ends up in the outer catch,
        /// which only writes to the console.
        /// </summary>
        private void EndTimeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox TxtBox = (sender as TextBox);
                    int result;
                    int.TryParse(TxtBox.Text.Trim(), out result);
                    // The Tag must be the 15-element list from CreateTimeLine. Any other Tag skips
                    // the check and the recalculation.
                    if (TxtBox.Tag is List<Object>)
                    {
                        List<Object> ctrls = TxtBox.Tag as List<Object>;
                        string tagStr = ctrls[0].ToString().ToUpper();
                        Button StartAMPMBtn = ctrls[1] as Button;
                        Button EndAMPMBtn = ctrls[2] as Button;
                        TextBox StartHoursTb = ctrls[3] as TextBox;
                        TextBox StartMinutesTb = ctrls[4] as TextBox;
                        TextBox StartSecondsTb = ctrls[5] as TextBox;
                        TextBox EndHoursTb = ctrls[6] as TextBox;
                        TextBox EndMinutesTb = ctrls[7] as TextBox;
                        TextBox EndSecondsTb = ctrls[8] as TextBox;
                        TextBox StartMonthTextbox = ctrls[9] as TextBox;
                        TextBox StartDayTextbox = ctrls[10] as TextBox;
                        TextBox StartYearTextbox = ctrls[11] as TextBox;
                        TextBox EndMonthTextbox = ctrls[12] as TextBox;
                        TextBox EndDayTextbox = ctrls[13] as TextBox;
                        TextBox EndYearTextbox = ctrls[14] as TextBox;

                        // Convert.ToInt32 throws on empty or non-numeric text. Until all six start
                        // and end time boxes hold numbers, the outer catch ends the handler here,
                        // before the digit check and before the recalculation.
                        int StartHr = Convert.ToInt32(StartHoursTb.Text.Trim()),
                            StartMin = Convert.ToInt32(StartMinutesTb.Text.Trim()),
                            StartSec = Convert.ToInt32(StartSecondsTb.Text.Trim()),
                            EndHr = Convert.ToInt32(EndHoursTb.Text.Trim()),
                            EndMin = Convert.ToInt32(EndMinutesTb.Text.Trim()),
                            EndSec = Convert.ToInt32(EndSecondsTb.Text.Trim());

                        if (StartAMPMBtn.Content.ToString() == "AM" && StartHr == 12)
                            StartHr = 0;

                        if ((EndAMPMBtn.Content.ToString() == "AM") && EndHr == 12)
                            EndHr = 0;

                        DateTime startDate = new DateTime();
                        try
                        {
                            if (StartHr != 0 || (StartHr == 0 && StartAMPMBtn.Content.ToString() == "AM"))
                                startDate = DateTime.Parse(string.Format("{0}/{1}/{2}", StartMonthTextbox.Text.Trim(), StartDayTextbox.Text.Trim(), StartYearTextbox.Text.Trim()));
                        }
                        catch
                        {
                            startDate = new DateTime(_ServerDateTime.Year, _ServerDateTime.Month, _ServerDateTime.Day, StartHr, StartMin, StartSec);
                        }
                        DateTime endDate = new DateTime();
                        try
                        {
                            if (EndHr != 0 || (EndHr == 0 && EndAMPMBtn.Content.ToString() == "AM"))
                                endDate = DateTime.Parse(string.Format("{0}/{1}/{2}", EndMonthTextbox.Text.Trim(), EndDayTextbox.Text.Trim(), EndYearTextbox.Text.Trim()));
                        }
                        catch
                        {
                            endDate = new DateTime(_ServerDateTime.Year, _ServerDateTime.Month, _ServerDateTime.Day, EndHr, EndMin, EndSec);
                        }

                        try
                        {
                            switch (tagStr)
                            {
                                case "HOURS":
                                    if (result == 12 && EndAMPMBtn.Content.ToString() == "AM")
                                        EndHr = 0;

                                    // Same hour rule as the start boxes: "00", non-numbers and
                                    // values above 12 lose their last character.
                                    if (result == 0 && TxtBox.Text != "0" || result < 0 || result > 12)
                                    {
                                        TxtBox.TextChanged -= EndTimeTb_TextChanged;
                                        if (TxtBox.Text.Length >= 1)
                                            TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                        TxtBox.SelectionStart = TxtBox.Text.Length;
                                        TxtBox.SelectionLength = 0;
                                        TxtBox.TextChanged += EndTimeTb_TextChanged;
                                    }
                                    break;
                                case "MINUTES":
                                    // Same minute rule as the start boxes, with "00" kept.
                                    if ((result == 0 && TxtBox.Text != "0" || result < 0) || result > 59)
                                    {
                                        if (TxtBox.Text != "00")
                                        {
                                            TxtBox.TextChanged -= EndTimeTb_TextChanged;
                                            if (TxtBox.Text.Length >= 1)
                                                TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                            TxtBox.SelectionStart = TxtBox.Text.Length;
                                            TxtBox.SelectionLength = 0;
                                            TxtBox.TextChanged += EndTimeTb_TextChanged;
                                        }
                                    }
                                    break;
                                case "SECONDS":
                                    // Same second rule as the start boxes, with "00" kept.
                                    if ((result == 0 && TxtBox.Text != "0" || result < 0) || result > 59)
                                    {
                                        if (TxtBox.Text != "00")
                                        {
                                            TxtBox.TextChanged -= EndTimeTb_TextChanged;
                                            if (TxtBox.Text.Length >= 1)
                                                TxtBox.Text = TxtBox.Text.Substring(0, TxtBox.Text.Length - 1);
                                            TxtBox.SelectionStart = TxtBox.Text.Length;
                                            TxtBox.SelectionLength = 0;
                                            TxtBox.TextChanged += EndTimeTb_TextChanged;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch
                        {

                        }
                        // Reached only when every time box parsed as a number above.
                        UpdateSecondsAndFormattedTime(TxtBox.Parent as StackPanel);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Builds a separator line. With x running from 0 to 0 and y from 0 to 26, it is a vertical
        /// stroke 26 units tall. Hit testing is off, so it takes no mouse input.
        /// </summary>
        private Line CreateVerticalLineBreaker( System.Windows.Media.Brush strokeColor,  double strokeThickness,  double x1,  double y1,  double x2,  double y2,  Thickness margin)
        {
            return new Line()
            {
                Margin = margin,
                StrokeThickness = strokeThickness,
                Stroke = strokeColor,
                IsHitTestVisible = false,
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2
            };
        }
        /// <summary>
        /// Appends a blank unsaved row at the bottom. It stays out of _TimeData and the totals
        /// until it is saved.
        /// </summary>
        private void AddTimeLineBtn_Click(object sender, RoutedEventArgs e)
        {
            TimeLineItemStack.Children.Add(CreateTimeLine(new ProposalsTimeData()));
        }
        /// <summary>
        /// Resolves every control of a row by the fixed child positions set up in CreateTimeLine,
        /// and parses the numeric boxes. A box that is empty or not a number yields 0 through
        /// TryParse. A panel without that layout makes the casts or indexing throw.
        /// </summary>
        private void GetLineItemObjects(StackPanel HStack,
            out TextBox IDTb,
            out TextBox UserNameTb,
            out TextBox StartMonthTb,
            out TextBox StartDayTb,
            out TextBox StartYearTb,
            out TextBox StartHourTb,
            out TextBox StartMinuteTb,
            out TextBox StartSecondTb,
            out Button StartAMPMBtn,
            out TextBox EndMonthTb,
            out TextBox EndDayTb,
            out TextBox EndYearTb,
            out TextBox EndHourTb,
            out TextBox EndMinuteTb,
            out TextBox EndSecondTb,
            out Button EndAMPMBtn,
            out int StartMonth,
            out int StartDay,
            out int StartYear,
            out int StartHour,
            out int StartMinute,
            out int StartSecond,
            out int EndMonth,
            out int EndDay,
            out int EndYear,
            out int EndHour,
            out int EndMinute,
            out int EndSecond,
            out TextBox TotalSecondsTb,
            out int TotalSeconds,
            out TextBox FormattedDateTimeTb,
            out Button TimeBtn,
            out Button SaveBtn,
            out Button DeleteBtn)
        {
            // Each cast expects exactly the control type CreateTimeLine placed at that index.
            IDTb = (TextBox)HStack.Children[0];
            int ID;
            int.TryParse(IDTb.Text, out ID);
            UserNameTb = (TextBox)HStack.Children[1];
            StartMonthTb = (TextBox)HStack.Children[2];
            int.TryParse(StartMonthTb.Text, out StartMonth);
            StartDayTb = (TextBox)HStack.Children[3];
            int.TryParse(StartDayTb.Text, out StartDay);
            StartYearTb = (TextBox)HStack.Children[4];
            int.TryParse(StartYearTb.Text, out StartYear);
            // Index 5 is a separator, so the start time begins at 6.
            StartHourTb = (TextBox)HStack.Children[6];
            int.TryParse(StartHourTb.Text, out StartHour);
            StartMinuteTb = (TextBox)HStack.Children[7];
            int.TryParse(StartMinuteTb.Text, out StartMinute);
            StartSecondTb = (TextBox)HStack.Children[8];
            int.TryParse(StartSecondTb.Text, out StartSecond);
            // The start AM/PM button sits after the seconds box, not before the hours.
            StartAMPMBtn = (Button)HStack.Children[9];
            EndMonthTb = (TextBox)HStack.Children[11];
            int.TryParse(EndMonthTb.Text, out EndMonth);
            EndDayTb = (TextBox)HStack.Children[12];
            int.TryParse(EndDayTb.Text, out EndDay);
            EndYearTb = (TextBox)HStack.Children[13];
            int.TryParse(EndYearTb.Text, out EndYear);
            // Index 14 is a separator, so the end time begins at 15.
            EndHourTb = (TextBox)HStack.Children[15];
            int.TryParse(EndHourTb.Text, out EndHour);
            EndMinuteTb = (TextBox)HStack.Children[16];
            int.TryParse(EndMinuteTb.Text, out EndMinute);
            EndSecondTb = (TextBox)HStack.Children[17];
            int.TryParse(EndSecondTb.Text, out EndSecond);
            EndAMPMBtn = (Button)HStack.Children[18];
            TotalSecondsTb = (TextBox)HStack.Children[20];
            // The parsed seconds are what SaveBtn_Click stores, so an empty box saves 0.
            int.TryParse(TotalSecondsTb.Text, out TotalSeconds);
            // Indexes 22-24 are the calendar, save and delete buttons, in that order.
            FormattedDateTimeTb = (TextBox)HStack.Children[21];
            TimeBtn = (Button)HStack.Children[22];
            SaveBtn = (Button)HStack.Children[23];
            DeleteBtn = (Button)HStack.Children[24];
        }
        /// <summary>
        /// Reads only the save button at index 23, which is all SaveAndCloseBtn_Click needs.
        /// </summary>
        private void GetSaveBtnFromStackPanel(StackPanel HStack,
            out Button SaveBtn)
        {
            SaveBtn = (Button)HStack.Children[23];
        }
        /// <summary>
        /// Reads the displayed ID. "---" maps to -1, meaning unsaved. Any other text that is not a
        /// number maps to 0 through TryParse.
        /// </summary>
        private void GetIDFromStackPanel(StackPanel HStack,
            out int ID)
        {
            var IDTb = (TextBox)HStack.Children[0];
            int.TryParse(IDTb.Text, out ID);
            if (IDTb.Text == "---")
                ID = -1;
        }

        /// <summary>
        /// Recomputes a row's duration from its boxes and writes it to the seconds and formatted
        /// boxes. Hours are converted to 24-hour form, each moment is built only when its year,
        /// month and day are all nonzero, and the difference is taken only when a stricter range
        /// check passes. Otherwise the boxes get 0 and empty text. It always returns -1.
        /// </summary>
        private int UpdateSecondsAndFormattedTime(StackPanel HStack)
        {
            int retVal = -1;
            TextBox IDTb, UserNameTb, StartMonthTb, StartDayTb, StartYearTb, StartHourTb, StartMinuteTb, StartSecondTb, EndMonthTb, EndDayTb, EndYearTb, EndHourTb, EndMinuteTb, EndSecondTb, TotalSecondsTb, FormattedDateTimeTb;
            Button StartAMPMBtn, EndAMPMBtn, TimeBtn, SaveBtn, DeleteBtn;
            int StartMonth, StartDay, StartYear, StartHour, StartMinute, StartSecond,
                EndMonth, EndDay, EndYear, EndHour, EndMinute, EndSecond, TotalSeconds;
            // Every control and parsed number of the row comes from the fixed child positions.
            GetLineItemObjects(HStack, out IDTb, out UserNameTb, out StartMonthTb, out StartDayTb, out StartYearTb, out StartHourTb, out StartMinuteTb, out StartSecondTb, out StartAMPMBtn, out EndMonthTb, out EndDayTb, out EndYearTb, out EndHourTb, out EndMinuteTb, out EndSecondTb, out EndAMPMBtn, out StartMonth, out StartDay, out StartYear, out StartHour, out StartMinute, out StartSecond, out EndMonth, out EndDay, out EndYear, out EndHour, out EndMinute, out EndSecond, out TotalSecondsTb, out TotalSeconds, out FormattedDateTimeTb, out TimeBtn, out SaveBtn, out DeleteBtn);

            try
            {
                // These defaults are what the boxes receive when the checks below fail.
                int TempTotalSeconds = 0;
                string TempFormattedDateTime = string.Empty;
                DateTime startTime = new DateTime();
                DateTime endTime = new DateTime();

                // Converts 12-hour to 24-hour form. An hour under 12 with PM gains 12, so 3 PM
                // becomes 15. 12 AM becomes 0, and 12 PM stays 12.
                int StartHourTemp = StartHour;
                if (StartHour < 12 && StartAMPMBtn.Content.ToString() == "PM")
                    StartHourTemp += 12;
                else if (StartHour == 12 && StartAMPMBtn.Content.ToString() == "AM")
                    StartHourTemp = 0;

                int EndHourTemp = EndHour;
                if (EndHour < 12 && EndAMPMBtn.Content.ToString() == "PM")
                    EndHourTemp += 12;
                else if (EndHour == 12 && EndAMPMBtn.Content.ToString() == "AM")
                    EndHourTemp = 0;
                
                try
                {
                    // Impossible dates, such as day 30 in month 2, throw here. The catch logs the
                    // message and startTime stays the default value, which the test below treats
                    // as missing.
                    if(StartYear != 0 && StartMonth != 0 && StartDay != 0)
                        startTime = new DateTime(StartYear, StartMonth, StartDay, StartHourTemp, StartMinute, StartSecond);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                try
                {
                    // Same rule as for the start. A failed build leaves endTime at the default
                    // value.
                    if (EndYear != 0 && EndMonth != 0 && EndDay != 0)
                        endTime = new DateTime(EndYear, EndMonth, EndDay, EndHourTemp, EndMinute, EndSecond);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Both years must be 1990 or later, months 1-12 and days 1-31, and at least one of
                // the hour, minute or second pairs must be nonzero on both sides. The hour test
                // uses the 12-hour box values, so 12 AM counts as nonzero here.
                if (StartYear >= 1990 &&
                    EndYear >= 1990 &&
                    StartMonth >= 1 &&
                    StartMonth <= 12 &&
                    EndMonth >= 1 &&
                    EndMonth <= 12 &&
                    StartDay >= 1 &&
                    StartDay <= 31 &&
                    EndDay >= 1 &&
                    EndDay <= 31 &&
                    ((StartHour != 0 && EndHour != 0) ||
                    (StartMinute != 0 && EndMinute != 0) ||
                    (StartSecond != 0 && EndSecond != 0)))
                {
                    // A default DateTime means that moment could not be built, so no duration is
                    // computed.
                    if (startTime != new DateTime() && endTime != new DateTime())
                    {
                        // Math.Abs makes the order irrelevant. A start of 9:00:00 AM and an end of
                        // 5:30:15 PM on the same day give 30615 seconds, "8 hours, 30 minutes, 15
                        // seconds", and swapping them gives the same. Spans of about 68 years or
                        // more overflow the int, and the outer catch then leaves both boxes as
                        // they were.
                        TempTotalSeconds = Convert.ToInt32(Math.Abs((startTime - endTime).TotalSeconds));
                        TempFormattedDateTime = GetFormattedProjectTime(TempTotalSeconds);
                    }
                }

                // When any check failed, the boxes are overwritten with 0 and an empty string.
                TotalSecondsTb.Text = TempTotalSeconds.ToString();
                FormattedDateTimeTb.Text = TempFormattedDateTime;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return retVal;
        }
        /// <summary>
        /// Saves one row. A record is built from the row's boxes and the current user, then created
        /// when the ID is -1 or updated otherwise. On success the entries are reloaded. The count
        /// and total labels are refreshed whenever the save was confirmed.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            bool HasError = false;
            string ErrMessage = "Due to some unknown errors, the time entry was not written to the database.";

            MessageBoxResult dialogResult = MessageBoxResult.No;
            if (e != null)// Means this has been saved via a button click vs saving before closing the TimerWindow.
                dialogResult = MessageBox.Show(string.Format("Save this time entry to the database?"), "Save Time Entry", MessageBoxButton.YesNo, MessageBoxImage.Question);
            else
                dialogResult = MessageBoxResult.Yes;

            // Reached at once for calls from SaveAndCloseBtn_Click. A No answer to the prompt
            // leaves everything unchanged, labels included.
            if (dialogResult == MessageBoxResult.Yes)
            {
                if (sender is Button && (sender as Button).Tag is StackPanel)
                {
                    Button saveBtn = (sender as Button);
                    // The button takes SaveTimeBtn2's style as soon as the save is confirmed,
                    // before any database result is known.
                    saveBtn.Style = this.SaveTimeBtn2.Style;
                    StackPanel HStack = saveBtn.Tag as StackPanel;
                    TextBox IDTb, UserNameTb, StartMonthTb, StartDayTb, StartYearTb, StartHourTb, StartMinuteTb, StartSecondTb, EndMonthTb, EndDayTb, EndYearTb, EndHourTb, EndMinuteTb, EndSecondTb, TotalSecondsTb, FormattedDateTimeTb;
                    Button StartAMPMBtn, EndAMPMBtn, TimeBtn, SaveBtn, DeleteBtn;
                    int StartMonth, StartDay, StartYear, StartHour, StartMinute, StartSecond,
                        EndMonth, EndDay, EndYear, EndHour, EndMinute, EndSecond, TotalSeconds;
                    // TotalSeconds is the number shown in the seconds box, so the saved duration
                    // is whatever the last recalculation wrote there.
                    GetLineItemObjects(HStack, out IDTb, out UserNameTb, out StartMonthTb, out StartDayTb, out StartYearTb, out StartHourTb, out StartMinuteTb, out StartSecondTb, out StartAMPMBtn, out EndMonthTb, out EndDayTb, out EndYearTb, out EndHourTb, out EndMinuteTb, out EndSecondTb, out EndAMPMBtn, out StartMonth, out StartDay, out StartYear, out StartHour, out StartMinute, out StartSecond, out EndMonth, out EndDay, out EndYear, out EndHour, out EndMinute, out EndSecond, out TotalSecondsTb, out TotalSeconds, out FormattedDateTimeTb, out TimeBtn, out SaveBtn, out DeleteBtn);

                    // If the Proposal Num is not Empty...
                    if (_DesignService.ProposalNum != string.Empty)
                    {
                        // Reads the ID from the box, not from the row's Tag. "---" yields -1.
                        int ID;
                        GetIDFromStackPanel(HStack, out ID);
                        // User name, member name and department come from the current user in
                        // _MainWindow, not from the row's user box. The date and time parts are
                        // saved as the box text, trimmed.
                        ProposalsTimeData tempData = new ProposalsTimeData
                        {
                            ID = ID,
                            UserName = _MainWindow.UserInformation.User_Name,
                            MemberName = GetMemberNameFromUserName(_MainWindow.UserInformation.User_Name),
                            Department = _MainWindow.UserInformation.Department,
                            ProposalNum = _DesignService.ProposalNum,
                            ProjectNumber = _DesignService.ProjectNumber,
                            ProjectName = _DesignService.ProjectName,
                            StartMonth = StartMonthTb.Text.Trim(),
                            StartDay = StartDayTb.Text.Trim(),
                            StartYear = StartYearTb.Text.Trim(),
                            EndMonth = EndMonthTb.Text.Trim(),
                            EndDay = EndDayTb.Text.Trim(),
                            EndYear = EndYearTb.Text.Trim(),
                            StartHour = StartHourTb.Text.Trim(),
                            StartMinute = StartMinuteTb.Text.Trim(),
                            StartSecond = StartSecondTb.Text.Trim(),
                            StartAMPM = StartAMPMBtn.Content.ToString(),
                            EndHour = EndHourTb.Text.Trim(),
                            EndMinute = EndMinuteTb.Text.Trim(),
                            EndSecond = EndSecondTb.Text.Trim(),
                            EndAMPM = EndAMPMBtn.Content.ToString(),
                            TimeSeconds = TotalSeconds,
                            TimeFormatted = FormattedDateTimeTb.Text
                        };
                        // The server time becomes the record's TimeStamp as text in the current
                        // culture. Text equal to the literal on the next line is stored as empty.
                        string timestamp = GALMELIN_Operations.GetSQLServerTime().ToString();
                        tempData.TimeStamp = timestamp != "1/1/0001 12:00:00 AM" ? timestamp : string.Empty;
                        // A duration of 0 and a formatted value of "0" are shown as empty boxes.
                        TotalSecondsTb.Text = tempData.TimeSeconds != 0 ? tempData.TimeSeconds.ToString() : string.Empty;
                        FormattedDateTimeTb.Text = tempData.TimeFormatted != "0" ? tempData.TimeFormatted : string.Empty;

                        // An empty error string from either call counts as success. Any other
                        // string shows the matching message below.
                        if (ID == -1)
                        {
                            string dbErrorMessage = GALMELIN_Operations.CreateTimeDataRecord(_TimeTableName, tempData);
                            if (dbErrorMessage != string.Empty)
                            {
                                HasError = true;
                                ErrMessage = "Due to some unknown errors, the time entry could not be created in the database.";
                            }
                        }
                        else
                        {
                            string dbErrorMessage = GALMELIN_Operations.UpdateTimeDataRecord(_TimeTableName, tempData);
                            if (dbErrorMessage != string.Empty)
                            {
                                HasError = true;
                                ErrMessage = "Due to some unknown errors, the time entry could not be updated in the database.";
                            }
                        }

                        if (!HasError)
                        {
                            // A reload that returns null keeps the previous _TimeData, and ds is
                            // given the same dictionary as this window.
                            Dictionary<int, ProposalsTimeData> reloaded = GALMELIN_Operations.GetTimeDataForProposal(_TimeTableName, _DesignService.ProposalNum);
                            _TimeData = reloaded ?? _TimeData;
                            _DesignService.TimeData = _TimeData;

                            // A new row is replaced by one built from the last entry in the
                            // reloaded dictionary's enumeration, taken to be the record just
                            // created. The rebuilt row goes to the bottom and shows the database
                            // ID. If the reload returned null, the unsaved row stays with "---".
                            if (ID == -1 && reloaded != null)
                            {
                                TimeLineItemStack.Children.Remove(HStack);
                                TimeLineItemStack.Children.Add(CreateTimeLine(_TimeData.Last().Value));
                            }
                        }
                        else
                        {
                            // On failure the row stays as typed, and nothing is reloaded.
                            MessageBox.Show(ErrMessage, "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // An empty proposal number stops the save before any database call.
                        MessageBox.Show("Proposal Number not found. The time entry was not saved to the database.", "Proposal Number Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // Runs for every confirmed call, so the labels always reflect _TimeData, not the
                // rows on screen.
                TimelineCountTb.Text = _TimeData.Count.ToString();

                double totalSeconds = GetTotalSecondsFromProposalTimeData(_TimeData);
                TotalProjectTimeTb.Text = GetFormattedProjectTime(totalSeconds);
            }
        }
        /// <summary>
        /// Deletes a row after confirmation, using the ID in the row's Tag object, which is the
        /// data the row was built from. An unsaved row with ID -1 is only removed from the screen.
        /// After a database delete the entries are reloaded, and the old dictionary is kept if the
        /// reload returns null.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is StackPanel && ((sender as Button).Tag as StackPanel).Tag is ProposalsTimeData)
            {
                StackPanel TempStkPanel = ((sender as Button).Tag as StackPanel);
                ProposalsTimeData PropCustData = (TempStkPanel.Tag as ProposalsTimeData);

                MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to delete the time entry?"), "Delete Time Entry", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    if (PropCustData.ID != -1)
                    {
                        // The ID is sent as text to the delete call for the table in
                        // _TimeTableName.
                        GALMELIN_Operations.DeleteTimeData(_TimeTableName, PropCustData.ID.ToString());
                        _TimeData = GALMELIN_Operations.GetTimeDataForProposal(_TimeTableName, _DesignService.ProposalNum) ?? _TimeData;
                        TimelineCountTb.Text = _TimeData.Count.ToString();

                        double totalSeconds = GetTotalSecondsFromProposalTimeData(_TimeData);
                        TotalProjectTimeTb.Text = GetFormattedProjectTime(totalSeconds);
                    }

                    // After a Yes, the row leaves the screen in both cases.
                    TimeLineItemStack.Children.Remove(TempStkPanel);
                }
            }
        }
        /// <summary>
        /// Does nothing when no entries are loaded. Rows not yet saved are never exported.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_TimeData.Count != 0)
            {
                ExportTimeData();
            }
        }
        /// <summary>
        /// Builds tab-separated text from all loaded entries and puts it on the clipboard. The text
        /// has a header, one line per entry, two blank lines, a totals line with only the seconds
        /// and formatted columns filled, and then one total line per user.
        /// </summary>
        private void ExportTimeData()
        {
            #region CreateCompleteDataString

            if (_TimeData.Count != 0)
            {
                try
                {
                    int indx = 0;
                    int TotalSeconds = 0;
                    Dictionary<string, List<ProposalsTimeData>> UserTimeDataDict = new Dictionary<string, List<ProposalsTimeData>>();
                    Dictionary<string, int> UserTotalTimeDictionary = new Dictionary<string, int>();

                    // Partition the time data dictionay per user.
                    foreach (var item in _TimeData.Values)
                    {
                        // Groups entries by UserName. Each user's list keeps the order in which
                        // the entries were enumerated.
                        if (!UserTimeDataDict.ContainsKey(item.UserName))
                            UserTimeDataDict.Add(item.UserName, new List<ProposalsTimeData> { item });
                        else
                            UserTimeDataDict[item.UserName].Add(item);
                    }

                    // Calculate total time per user
                    foreach (var pair in UserTimeDataDict)
                    {
                        if (!UserTotalTimeDictionary.ContainsKey(pair.Key))
                        {
                            int result = 0;
                            foreach (var item in pair.Value)
                            {
                                // Per-user sum of seconds. For example, entries of 1800 and 630
                                // seconds for one user give 2430, printed later as "40 minutes, 30
                                // seconds".
                                result += System.Convert.ToInt32(item.TimeSeconds);
                            }
                            UserTotalTimeDictionary.Add(pair.Key, result);
                        }
                    }

                    // Eleven header columns, matching the eleven values written for each entry.
                    string exportData = string.Format("UserName\tMemberName\tDepartment\tProposalNum\tProjectNumber\tProjectName\tStartDate\tEndDate\tTimeSeconds\tTimeFormatted\tTimeStamp\n");
                    foreach (var item in _TimeData.Values)
                    {
                        indx++;
                        TotalSeconds += System.Convert.ToInt32(item.TimeSeconds);
                        // Date and time parts are joined as month/day/year hour:minute:second
                        // without padding. For example, hour 3, minute 7 and second 5 print as
                        // "3:7:5".
                        string StartDate = string.Format("{0}/{1}/{2} {3}:{4}:{5}", item.StartMonth, item.StartDay, item.StartYear, item.StartHour, item.StartMinute, item.StartSecond);
                        string EndDate = string.Format("{0}/{1}/{2} {3}:{4}:{5}", item.EndMonth, item.EndDay, item.EndYear, item.EndHour, item.EndMinute, item.EndSecond);
                        exportData += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\n", item.UserName, item.MemberName, item.Department, item.ProposalNum, item.ProjectNumber, item.ProjectName, StartDate, EndDate, item.TimeSeconds, item.TimeFormatted, item.TimeStamp);
                    }
                    // Eight empty columns, then the grand total seconds and its formatted form
                    // under the TimeSeconds and TimeFormatted headers, then an empty timestamp
                    // column.
                    exportData += string.Format("\n\n{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", "", "", "", "", "", "", "", "", TotalSeconds, GetFormattedProjectTime(TotalSeconds), "");
                    exportData += string.Format("\n\nTotal Time Per User:\n");
                    foreach (var item in UserTotalTimeDictionary)
                    {
                        // One line per user: the user name, a tab and the formatted total.
                        exportData += string.Format("{0}\t{1}\n", item.Key, GetFormattedProjectTime(item.Value));
                    }
                    // Replaces the clipboard contents with the whole text as one string.
                    System.Windows.Clipboard.SetData(DataFormats.Text, exportData);

                    Speech.Say("Data Exported to clipboard", 2);
                }
                catch (Exception ex)
                {
                    // A failure anywhere, the clipboard or speech included, is only logged to the
                    // console.
                    System.Console.WriteLine(ex.Message);
                }
            }

            #endregion
        }
        /// <summary>
        /// Closes without saving. Unsaved edits and rows are lost.
        /// </summary>
        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// After one confirmation, saves every row without further prompts, writes the notes box
        /// back, then closes. A No answer leaves the window open and unchanged.
        /// </summary>
        private void SaveAndCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dialogResult = MessageBox.Show(string.Format("Save all time entries and close?"), "Save All Time Entries", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dialogResult == MessageBoxResult.Yes)
            {
                // The save buttons are gathered first because saving a new row removes and adds
                // children of TimeLineItemStack, and changing that collection while enumerating it
                // would throw.
                List<Button> tempTimerWindowBtns = new List<Button>();
                foreach (var item in TimeLineItemStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel HStack = (item as StackPanel);
                        Button SaveBtn;
                        GetSaveBtnFromStackPanel(HStack, out SaveBtn);
                        tempTimerWindowBtns.Add(SaveBtn);
                    }
                }
                if (tempTimerWindowBtns.Count > 0)
                {
                    foreach (var item in tempTimerWindowBtns)
                    {
                        // A null event argument skips the per-row prompt. Every row is written:
                        // rows with an ID are updated, and "---" rows are created.
                        SaveBtn_Click(item, null);
                    }
                }

                // Writes the notes box to the InternalNotes field of the live notes table, in the
                // row whose ProposalNum matches.
                GALMELIN_Operations.UpdateTableField(ProposalDataSource["Proposals"]["Notes"], "InternalNotes", InternalNotesTb.Text, "ProposalNum", _DesignService.ProposalNum);

                this.Close();
            }
        }
        /// <summary>
        /// Same as ExitCommand_Click: closes without saving.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Builds one ProposalsTimeData per row from the boxes, using the same 24-hour conversion,
        /// date building and range check as UpdateSecondsAndFormattedTime. Start and end parts are
        /// filled only when that moment was built, and the hour is stored in 24-hour form next to
        /// the AM/PM text, so 3 PM stores "15" and "PM". The row boxes are overwritten only when
        /// UpdateTextBoxes is true.
        /// </summary>
        private List<ProposalsTimeData> ValidateTime(bool UpdateTextBoxes)
        {
            List<ProposalsTimeData> retVal = new List<ProposalsTimeData>();

            foreach (object item in TimeLineItemStack.Children)
            {
                if (item is StackPanel)
                {
                    ProposalsTimeData tempData = new ProposalsTimeData();
                    StackPanel HStack = (item as StackPanel);
                    TextBox IDTb, UserNameTb, StartMonthTb, StartDayTb, StartYearTb, StartHourTb, StartMinuteTb, StartSecondTb, EndMonthTb, EndDayTb, EndYearTb, EndHourTb, EndMinuteTb, EndSecondTb, TotalSecondsTb, FormattedDateTimeTb;
                    Button StartAMPMBtn, EndAMPMBtn, TimeBtn, SaveBtn, DeleteBtn;
                    int StartMonth, StartDay, StartYear, StartHour, StartMinute, StartSecond,
                        EndMonth, EndDay, EndYear, EndHour, EndMinute, EndSecond, TotalSeconds;
                    GetLineItemObjects(HStack, out IDTb, out UserNameTb, out StartMonthTb, out StartDayTb, out StartYearTb, out StartHourTb, out StartMinuteTb, out StartSecondTb, out StartAMPMBtn, out EndMonthTb, out EndDayTb, out EndYearTb, out EndHourTb, out EndMinuteTb, out EndSecondTb, out EndAMPMBtn, out StartMonth, out StartDay, out StartYear, out StartHour, out StartMinute, out StartSecond, out EndMonth, out EndDay, out EndYear, out EndHour, out EndMinute, out EndSecond, out TotalSecondsTb, out TotalSeconds, out FormattedDateTimeTb, out TimeBtn, out SaveBtn, out DeleteBtn);

                    var timeStart = new DateTime();
                    var timeEnd = new DateTime();

                    int StartHourTemp = StartHour;
                    if (StartHour < 12 && StartAMPMBtn.Content.ToString() == "PM")
                        StartHourTemp += 12;
                    else if (StartHour == 12 && StartAMPMBtn.Content.ToString() == "AM")
                        StartHourTemp = 0;

                    int EndHourTemp = EndHour;
                    if (EndHour < 12 && EndAMPMBtn.Content.ToString() == "PM")
                        EndHourTemp += 12;
                    else if (EndHour == 12 && EndAMPMBtn.Content.ToString() == "AM")
                        EndHourTemp = 0;

                    try
                    {
                        // A failed date build is logged, and the moment stays at the default
                        // value.
                        if (StartYear != 0 && StartMonth != 0 && StartDay != 0)
                            timeStart = new DateTime(StartYear, StartMonth, StartDay, StartHourTemp, StartMinute, StartSecond);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    // Only a successfully built start moment copies its parts into the record.
                    if (timeStart != new DateTime())
                    {
                        tempData.StartYear = StartYear.ToString();
                        tempData.StartMonth = StartMonth.ToString();
                        tempData.StartDay = StartDay.ToString();
                        tempData.StartHour = StartHourTemp.ToString();
                        tempData.StartMinute = StartMinute.ToString();
                        tempData.StartSecond = StartSecond.ToString();
                        tempData.StartAMPM = StartAMPMBtn.Content.ToString();
                    }
                    try
                    {
                        if (EndYear != 0 && EndMonth != 0 && EndDay != 0)
                            timeEnd = new DateTime(EndYear, EndMonth, EndDay, EndHourTemp, EndMinute, EndSecond);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    if (timeEnd != new DateTime())
                    {
                        tempData.EndYear = EndYear.ToString();
                        tempData.EndMonth = EndMonth.ToString();
                        tempData.EndDay = EndDay.ToString();
                        tempData.EndHour = EndHourTemp.ToString();
                        tempData.EndMinute = EndMinute.ToString();
                        tempData.EndSecond = EndSecond.ToString();
                        tempData.EndAMPM = EndAMPMBtn.Content.ToString();
                    }

                    // Same check as in UpdateSecondsAndFormattedTime: 1990 or later, valid month
                    // and day ranges, and at least one nonzero pair on both sides.
                    if (StartYear >= 1990 &&
                    EndYear >= 1990 &&
                    StartMonth >= 1 &&
                    StartMonth <= 12 &&
                    EndMonth >= 1 &&
                    EndMonth <= 12 &&
                    StartDay >= 1 &&
                    StartDay <= 31 &&
                    EndDay >= 1 &&
                    EndDay <= 31 &&
                    ((StartHour != 0 && EndHour != 0) ||
                    (StartMinute != 0 && EndMinute != 0) ||
                    (StartSecond != 0 && EndSecond != 0)))
                    {
                        if (timeStart != new DateTime() && timeEnd != new DateTime())
                        {
                            tempData.TimeSeconds = Convert.ToInt32(Math.Abs((timeStart - timeEnd).TotalSeconds));
                            tempData.TimeFormatted = GetFormattedProjectTime(tempData.TimeSeconds);
                        }
                    }

                    // With UpdateTextBoxes true, a row that fails the check shows 0 and an empty
                    // formatted value.
                    if (UpdateTextBoxes)
                    {
                        TotalSecondsTb.Text = tempData.TimeSeconds.ToString();
                        FormattedDateTimeTb.Text = tempData.TimeFormatted;
                    }

                    // Valid is true when at least one of the two moments was built, and false when
                    // neither was.
                    if (timeStart != new DateTime() && timeEnd != new DateTime())
                        tempData.Valid = true;
                    else if (timeStart != new DateTime() || timeEnd != new DateTime())
                        tempData.Valid = true;
                    else if (timeStart == new DateTime() && timeEnd == new DateTime())
                        tempData.Valid = false;
                    else
                        tempData.Valid = true;

                    // "---" gives -1, and any other text that is not a number gives 0.
                    if (IDTb.Text.Trim() != "---")
                    {
                        int tempID;
                        int.TryParse(IDTb.Text.Trim(), out tempID);
                        tempData.ID = tempID;
                    }
                    else
                        tempData.ID = -1;
                    retVal.Add(tempData);
                }
            }
            return retVal;
        }
        /// <summary>
        /// Works like the list version for a single row, with one difference. It also tries to
        /// build a moment when any time part is above 0, even if the date is incomplete. A missing
        /// year, month or day then makes the DateTime constructor throw, and the catch empties that
        /// side's day box, so a start time of 9:00 with an empty date clears the start day.
        /// </summary>
        private ProposalsTimeData ValidateTime(StackPanel HStack, bool UpdateTextBoxes)
        {
            ProposalsTimeData retVal = new ProposalsTimeData();

            TextBox IDTb, UserNameTb, StartMonthTb, StartDayTb, StartYearTb, StartHourTb, StartMinuteTb, StartSecondTb, EndMonthTb, EndDayTb, EndYearTb, EndHourTb, EndMinuteTb, EndSecondTb, TotalSecondsTb, FormattedDateTimeTb;
            Button StartAMPMBtn, EndAMPMBtn, TimeBtn, SaveBtn, DeleteBtn;
            int StartMonth, StartDay, StartYear, StartHour, StartMinute, StartSecond,
                EndMonth, EndDay, EndYear, EndHour, EndMinute, EndSecond, TotalSeconds;
            GetLineItemObjects(HStack, out IDTb, out UserNameTb, out StartMonthTb, out StartDayTb, out StartYearTb, out StartHourTb, out StartMinuteTb, out StartSecondTb, out StartAMPMBtn, out EndMonthTb, out EndDayTb, out EndYearTb, out EndHourTb, out EndMinuteTb, out EndSecondTb, out EndAMPMBtn, out StartMonth, out StartDay, out StartYear, out StartHour, out StartMinute, out StartSecond, out EndMonth, out EndDay, out EndYear, out EndHour, out EndMinute, out EndSecond, out TotalSecondsTb, out TotalSeconds, out FormattedDateTimeTb, out TimeBtn, out SaveBtn, out DeleteBtn);

            var timeStart = new DateTime();
            var timeEnd = new DateTime();

            int StartHourTemp = StartHour;
            if (StartHour < 12 && StartAMPMBtn.Content.ToString() == "PM")
                StartHourTemp += 12;
            else if (StartHour == 12 && StartAMPMBtn.Content.ToString() == "AM")
                StartHourTemp = 0;

            int EndHourTemp = EndHour;
            if (EndHour < 12 && EndAMPMBtn.Content.ToString() == "PM")
                EndHourTemp += 12;
            else if (EndHour == 12 && EndAMPMBtn.Content.ToString() == "AM")
                EndHourTemp = 0;

            try
            {
                // A date alone, or a nonzero time alone, is enough to attempt the build.
                if ((StartYear != 0 && StartMonth != 0 && StartDay != 0)
                    || (StartHourTemp + StartMinute + StartSecond) > 0)
                    timeStart = new DateTime(StartYear, StartMonth, StartDay, StartHourTemp, StartMinute, StartSecond);
            }
            catch (Exception ex)
            {
                // Emptying the day box raises DateTb_TextChanged, which recomputes the row.
                StartDayTb.Text = string.Empty;
                System.Console.WriteLine(ex.Message);
            }
            if (timeStart != new DateTime())
            {
                retVal.StartYear = StartYear.ToString();
                retVal.StartMonth = StartMonth.ToString();
                retVal.StartDay = StartDay.ToString();
                retVal.StartHour = StartHourTemp.ToString();
                retVal.StartMinute = StartMinute.ToString();
                retVal.StartSecond = StartSecond.ToString();
                retVal.StartAMPM = StartAMPMBtn.Content.ToString();
            }

            try
            {
                if ((EndYear != 0 && EndMonth != 0 && EndDay != 0)
                    || (EndHourTemp + EndMinute + EndSecond) > 0)
                    timeEnd = new DateTime(EndYear, EndMonth, EndDay, EndHourTemp, EndMinute, EndSecond);
            }
            catch (Exception ex)
            {
                EndDayTb.Text = string.Empty;
                System.Console.WriteLine(ex.Message);
            }
            // Only a successfully built end moment copies its parts into the record.
            if (timeEnd != new DateTime())
            {
                retVal.EndYear = EndYear.ToString();
                retVal.EndMonth = EndMonth.ToString();
                retVal.EndDay = EndDay.ToString();
                retVal.EndHour = EndHourTemp.ToString();
                retVal.EndMinute = EndMinute.ToString();
                retVal.EndSecond = EndSecond.ToString();
                retVal.EndAMPM = EndAMPMBtn.Content.ToString();
            }

            // Same range check as UpdateSecondsAndFormattedTime, using the 12-hour box values for
            // the nonzero test.
            if (StartYear >= 1990 &&
                EndYear >= 1990 &&
                StartMonth >= 1 &&
                StartMonth <= 12 &&
                EndMonth >= 1 &&
                EndMonth <= 12 &&
                StartDay >= 1 &&
                StartDay <= 31 &&
                EndDay >= 1 &&
                EndDay <= 31 &&
                ((StartHour != 0 && EndHour != 0) ||
                (StartMinute != 0 && EndMinute != 0) ||
                (StartSecond != 0 && EndSecond != 0)))
            {
                if (timeStart != new DateTime() && timeEnd != new DateTime())
                {
                    retVal.TimeSeconds = Convert.ToInt32(Math.Abs((timeStart - timeEnd).TotalSeconds));
                    retVal.TimeFormatted = GetFormattedProjectTime(retVal.TimeSeconds);
                }
            }

            if (UpdateTextBoxes)
            {
                TotalSecondsTb.Text = retVal.TimeSeconds.ToString();
                FormattedDateTimeTb.Text = retVal.TimeFormatted;
            }

            // Valid is true when at least one moment was built, and false when neither was.
            if (timeStart != new DateTime() && timeEnd != new DateTime())
                retVal.Valid = true;
            else if (timeStart != new DateTime() || timeEnd != new DateTime())
                retVal.Valid = true;
            else if (timeStart == new DateTime() && timeEnd == new DateTime())
                retVal.Valid = false;
            else
                retVal.Valid = true;

            // "---" gives -1, and any other text that is not a number gives 0.
            if (IDTb.Text.Trim() != "---")
            {
                int tempID;
                int.TryParse(IDTb.Text.Trim(), out tempID);
                retVal.ID = tempID;
            }
            else
                retVal.ID = -1;
            return retVal;
        }
    }
        #endregion
}
