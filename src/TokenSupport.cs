/*
 * Drives the token game that runs a workflow net drawn on DesignerCanvas objects, together with
 * the checks, on-item controls, attached-file helpers and XML save and load used around it. A run
 * starts at a canvas's StartPoint and moves as items are fired: firing hides a task's start button
 * or a Condition's token and shows those of the next items, with AND, OR and XOR join and split
 * codes deciding which items or connections open. Shared static state ties this together: table
 * holds the canvases being run, each canvas's HsCollection holds the items and connections that
 * can fire next, and HsPlace holds the Conditions carrying a token. In auto mode a DispatcherTimer
 * fires a random element of the last running canvas's HsCollection every few ticks, entering sub
 * canvases through RefCanvas and leaving them through OwnerDesignerItem. Before a run, ShowError
 * walks the primary canvas and its sub canvases and marks rule breaches with alert buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Markup;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using FirstFloor.ModernUI.Windows.Controls;
using T_WPF_WorkFlowNets_MetroUI.View;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;
namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Every member is static, so all canvases and tabs share a single run state, one timer and one
    /// error list at a time.
    /// </summary>
    internal class TokenSupport
    {
        #region Variable
        /// <summary>
        /// Raised only by CheckErrorFinish, with a null sender and TokenRunEventArgs(false), when a
        /// run finishes on the primary canvas.
        /// </summary>
        public static event EventHandler<TokenRunEventArgs> RaiseEvent;
        /// <summary>
        /// Set true whenever a StartPoint is executed and set false by CheckErrorFinish or by
        /// timer_Tick when the running canvas has nothing left to fire; timer_Tick counts down only
        /// while it is true and otherwise stops the timer.
        /// </summary>
        internal static bool runningFlag = false;
        /// <summary>
        /// Canvases whose run is in progress: ExecuteTaskCurrent adds a canvas when it fires its
        /// StartPoint, OwnerDesignerItem removes a sub canvas when control goes back to its owner,
        /// and ResetAllNet clears it. The code reads the element at index Count - 1 in enumeration
        /// order as the canvas being run.
        /// </summary>
        private static HashSet<DesignerCanvas> table = new HashSet<DesignerCanvas>();
        /// <summary>
        /// Auto-run clock, created anew by StartTimer with a one-second interval; each tick is
        /// counted down in countTimer.
        /// </summary>
        internal static DispatcherTimer timer;
        /// <summary>
        /// Ticks left before the next auto step; refilled from originDelay after every step and by
        /// ResetAllNet.
        /// </summary>
        internal static int countTimer = 0;
        /// <summary>
        /// Delay in ticks that CallStart passes to StartTimer; with the one-second interval, 2
        /// means one auto step about every two seconds.
        /// </summary>
        internal static int secondWait = 2;
        /// <summary>
        /// Copy of the delay last given to StartTimer, kept so countTimer can be refilled after
        /// each step.
        /// </summary>
        internal static int originDelay = 0;
        /// <summary>
        /// True while an auto run started by CallStart is active and cleared by ResetAllNet; while
        /// it is false the tick handler does nothing and reaching a sub net's StopPoint does not
        /// hand control back to the owner on its own.
        /// </summary>
        internal static bool flagAuto = false;
        /// <summary>
        /// The tab control and canvas list given to CallStart, kept so the tick handler and
        /// ExecuteConnectionCurrent can call CallItemAuto and OwnerDesignerItem without being
        /// passed them.
        /// </summary>
        internal static TabControl controlAuto;
        internal static List<DesignerCanvas> arrCanvasAuto;
        /// <summary>
        /// Dialog texts: the finish pair is shown by CheckErrorFinish, and errorMsg with
        /// titleErrorMsg by timer_Tick when the running canvas has nothing left to fire.
        /// </summary>
        private static string finishMsgPrimary = "Hoàn thành sơ đồ!";
        private static string titleFinishMsgPrimary = "Hoàn thành!";
        public static string errorMsg = "Sơ đồ có lỗi. Bạn hãy kiểm tra lại!";
        public static string titleErrorMsg = "Lỗi!";

        /// <summary>
        /// Resource keys looked up with FindResource in MapButton: each icon key names a
        /// ControlTemplate for a button, and each StylePath key names a Path placed inside that
        /// button's content canvas.
        /// </summary>
        private static string iconSub = "sub3";
        private static string stylePathSub = "sub3StylePath";
        private static string iconNextTask = "nextTask3";
        private static string stylePathNextTask = "nextTask3StylePath";
        private static string iconAlert = "alert";
        private static string stylePathAlert = "alertStylePath";
        private static string iconResource = "resource3";
        private static string stylePathResource = "resource3StylePath";
        private static string iconDocument = "document1";
        private static string stylePathDocument = "document1StylePath";
        /// <summary>
        /// Fixed tooltips set in MapButton; the alert button instead takes its tooltip from a
        /// binding to the item's MsgError.
        /// </summary>
        private static string toolTipNext = "Click vào đây để chuyển qua Task kế tiếp.";
        private static string toolTipSub = "Click vào đây để vào sơ đồ con của Task này.";
        private static string toolTipAlert = "Có lỗi ở Task này.";
        private static string toolTipResource = "Click vào đây để xem tài liệu đính kèm của Task này.";
        /// <summary>
        /// Items found faulty during one ShowError pass; being a set, an item failing in two ways
        /// still gets one alert button. ShowError clears it at the start of each pass.
        /// </summary>
        private static HashSet<DesignerItem> lstErrorHs = new HashSet<DesignerItem>();
        /// <summary>
        /// Receives the empty canvases made by CopyDesignerCanvas.
        /// </summary>
        private static HashSet<DesignerCanvas> hashSetCanvas = new HashSet<DesignerCanvas>();

        #endregion

        #region Support AutoManagement

        /// <summary>
        /// Ends a run on the primary canvas: it clears runningFlag, gathers the tasks still in the
        /// running canvas's HsCollection and the Conditions still in its HsPlace, raises
        /// RaiseEvent, then shows the finish dialog followed by one dialog for each non-empty list.
        /// table must hold at least one canvas, which the StartPoint step guarantees for a started
        /// run.
        /// </summary>
        private static void CheckErrorFinish()
        {
            // Index of the last canvas in table's enumeration order; with an empty table
            // ElementAt(-1) throws ArgumentOutOfRangeException.
            int count = table.Count - 1;
            string Question = string.Empty;
            string QuestionToken = string.Empty;
            runningFlag = false;
            if (table.ElementAt(count).HsCollection.Count != 0)
            {
                foreach (var a in table.ElementAt(count).HsCollection)
                {
                    // HsCollection also holds Connections whose next button is showing; only
                    // DesignerItems are listed and have their countdown stopped.
                    if (a is DesignerItem)
                    {
                        DesignerItem designerItem = a as DesignerItem;
                        Question += "- " + designerItem.TaskName + "\n";
                        designerItem.StopTime();
                    }
                }
            }


            if (table.ElementAt(count).HsPlace.Count != 0)
            {
                foreach (var item in table.ElementAt(count).HsPlace)
                {
                    // Each Condition still holding a token is named by the TaskName of its first
                    // incoming item, so every such Condition needs at least one incoming
                    // connection or the index throws.
                    QuestionToken += "- " + TokenSupport.GetDesignerItemInOut(item, true)[0].TaskName + " --> Token\n";
                }
            }
            // The run has ended: WorkFlowTabControl enables editing again.
            if (RaiseEvent != null)
            {
                RaiseEvent(null, new TokenRunEventArgs(false));
            }
            // The finish dialog always comes first; the leftover-task and leftover-token dialogs
            // follow only when their text is non-empty.
            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(finishMsgPrimary, titleFinishMsgPrimary, MessageBoxButton.OK);

            if (Question.Length != 0)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(Question, "Vẫn còn Task chưa được thực thi", MessageBoxButton.OK);
            }
            if (QuestionToken.Length != 0)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(QuestionToken, "Vẫn còn Token chưa được thực thi", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Opens or closes one item for firing. A Condition gets its token ellipse shown or hidden,
        /// which also adds it to or removes it from HsPlace; any other item gets its start button
        /// changed, which updates Status, HsCollection and its countdown. On opening, the sub
        /// button is shown only when the item has a RefCanvas; on closing it is hidden in every
        /// case.
        /// </summary>
        internal static void SetActive(DesignerItem item, bool active)
        {
            if (active)
            {
                if (is1Place(item))
                {
                    TokenSupport.SetVisibilityTokenInDesignerItem(item, Visibility.Visible, btnDieuKhien.Token);
                }
                else
                {
                    TokenSupport.SetVisibilityBtnInDesignerItem(item, Visibility.Visible, btnDieuKhien.btnStart);
                    if (item.RefCanvas != null)
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItem(item, Visibility.Visible, btnDieuKhien.btnSubNet);
                    }
                }
            }
            else
            {
                if (is1Place(item))
                {
                    TokenSupport.SetVisibilityTokenInDesignerItem(item, Visibility.Hidden, btnDieuKhien.Token);
                }
                else
                {
                    TokenSupport.SetVisibilityBtnInDesignerItem(item, Visibility.Hidden, btnDieuKhien.btnStart);
                    TokenSupport.SetVisibilityBtnInDesignerItem(item, Visibility.Hidden, btnDieuKhien.btnSubNet);
                }
            }
        }

        /// <summary>
        /// Applies the single-item SetActive to each item in list order; an empty list changes
        /// nothing.
        /// </summary>
        internal static void SetActive(List<DesignerItem> items, bool active)
        {
            foreach (DesignerItem item in items)
            {
                TokenSupport.SetActive(item, active);
            }
        }

        /// <summary>
        /// Shows or hides a connection's next button; through SetVisibilityBtnInConnection this
        /// also sets the connection's Status and its membership in the canvas's HsCollection.
        /// </summary>
        internal static void SetActive(Connection connection, bool state)
        {
            if (state)
            {
                TokenSupport.SetVisibilityBtnInConnection(connection, Visibility.Visible);
            }
            else
            {
                TokenSupport.SetVisibilityBtnInConnection(connection, Visibility.Hidden);
            }
        }

        /// <summary>
        /// Decides whether a composite item's sub button shows, from the Status of its incoming
        /// items under the item's join code. With no join only the first incoming item counts.
        /// Example for an AND join with three incoming items of which two are active: num is 2 and
        /// tmp is 3, so the button is hidden.
        /// </summary>
        internal static void CheckAllowSub(DesignerItem current)
        {
            List<DesignerItem> incoming = GetDesignerItemInOut(current, true);
            if (current.JoinCode == SplitJoinType.NONE)
            {

                // The item must have at least one incoming connection, since the list is indexed
                // at 0.
                if (incoming[0].Status)
                {
                    TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Visible, btnDieuKhien.btnSubNet);
                }
                else
                {
                    TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Hidden, btnDieuKhien.btnSubNet);
                }
            }
            else
            {
                int num;
                int tmp;
                if (current.JoinCode == SplitJoinType.AND)
                {
                    num = TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(current, true), true);
                    // tmp adds the inactive count to the active one, so it equals the number of
                    // incoming items; num equal to a non-zero tmp means every incoming item is
                    // active.
                    tmp = num + TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(current, true), false);
                    if (num != 0 && num == tmp)
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Visible, btnDieuKhien.btnSubNet);
                    }
                    else
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Hidden, btnDieuKhien.btnSubNet);
                    }
                }
                else if (current.JoinCode == SplitJoinType.OR)
                {
                    // The OR case only ever shows the button; with no active incoming item it
                    // keeps whatever visibility it already had.
                    num = TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(current, true), true);
                    if (num > 0)
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Visible, btnDieuKhien.btnSubNet);
                    }
                }
                else
                {
                    // The remaining join code shows the button when at least one but not every
                    // incoming item is active: 1 of 2 shows it, 2 of 2 does not, and nothing is
                    // hidden on this path.
                    num = TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(current, true), true);
                    tmp = num + TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(current, true), false);
                    if (num > 0 && num != tmp)
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItem(current, Visibility.Visible, btnDieuKhien.btnSubNet);
                    }
                }
            }

        }

        internal static void SetActive(List<Connection> item, bool state)
        {
            foreach (Connection con in item)
            {
                TokenSupport.SetActive(con, state);
            }
        }

        /// <summary>
        /// Opens or closes the neighbours of current on one side: Left means incoming, any other
        /// orientation outgoing. DesignerItemOrConnection picks between the neighbour items and the
        /// connections of the first connector with that orientation.
        /// </summary>
        internal static void SetActive(DesignerItem current, bool state, ConnectorOrientation orient, bool DesignerItemOrConnection)
        {
            if (DesignerItemOrConnection)
            {
                List<DesignerItem> item;
                if (orient == ConnectorOrientation.Left)
                {
                    item = GetDesignerItemInOut(current, true);
                }
                else
                {
                    item = GetDesignerItemInOut(current, false);
                }
                SetActive(item, state);
            }
            else
            {
                List<Connection> item = TokenSupport.GetConnection(current, orient);
                TokenSupport.SetActive(item, state);
            }
        }

        /// <summary>
        /// Counts the neighbours whose Status equals state; Right counts outgoing items and any
        /// other orientation counts incoming ones.
        /// </summary>
        internal static int CountActiveTask(DesignerItem current, ConnectorOrientation orient, bool state)
        {
            List<DesignerItem> item;
            int count = 0;
            if (orient == ConnectorOrientation.Right)
            {
                item = GetDesignerItemInOut(current, false);
            }
            else
            {
                item = GetDesignerItemInOut(current, true);
            }
            foreach (var a in item)
            {
                if (a.Status == state)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts list entries whose Status equals state; callers add the true and false counts to
        /// get the list size.
        /// </summary>
        internal static int CountActiveTask(List<DesignerItem> item, bool state)
        {
            int count = 0;
            foreach (DesignerItem a in item)
            {
                if (a.Status == state)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the connection list of the first connector on the first item of the given type:
        /// its Right connector for outgoing, its Left one for incoming. Null comes back when no
        /// connector has that orientation.
        /// </summary>
        internal static List<Connection> GetPathGeometrys(TaskTypeEnum type, bool inComing, DesignerCanvas canvas)
        {
            var item = TokenSupport.GetDesignerItem(canvas, type);
            List<Connector> lst = item.GetConnectors();
            foreach (Connector con in lst)
            {
                if (inComing == false)
                {
                    if (con.Orientation == ConnectorOrientation.Right)
                    {
                        return con.Connections;
                    }
                }
                else
                {
                    if (con.Orientation == ConnectorOrientation.Left)
                    {
                        return con.Connections;
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Finds the canvas connection with the same ID as con and returns the item at its Sink end
        /// when inComing is true, at its Source end otherwise; null when no connection matches.
        /// </summary>
        internal static DesignerItem GetDesignerItem(Connection con, bool inComing, DesignerCanvas canvas)
        {
            foreach (var a in canvas.Children)
            {
                if (a is Connection)
                {
                    Connection conT = a as Connection;
                    if (conT.ID == con.ID)
                    {
                        if (inComing)
                        {
                            return conT.Sink.ParentDesignerItem;
                        }
                        else
                        {
                            return conT.Source.ParentDesignerItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item, in canvas child order, whose TaskName equals name, or null when
        /// none does.
        /// </summary>
        internal static DesignerItem GetDesignerItem(DesignerCanvas canvas, String name)
        {

            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem item = a as DesignerItem;
                    if (item.TaskName == name)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks an item up by its Guid; null when the canvas holds none with that ID.
        /// </summary>
        internal static DesignerItem GetDesignerItem(DesignerCanvas canvas, Guid id)
        {
            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem item = a as DesignerItem;
                    if (item.ID == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item of the given type or null; CallItemAuto uses it to find the
        /// StartPoint of a sub canvas, and with several items of one type only the first is
        /// returned.
        /// </summary>
        internal static DesignerItem GetDesignerItem(DesignerCanvas canvas, TaskTypeEnum type)
        {
            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem item = a as DesignerItem;
                    if (item.TaskType == type)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a name of t followed by a random number below the current second of the clock. At
        /// second 37 the result is one of t0 to t36; at second 0, Random.Next(0) returns 0, giving
        /// t0.
        /// </summary>
        internal static string GenerateName()
        {
            string a = "t";
            Random r = new Random();
            a += r.Next(DateTime.Now.Second).ToString();
            return a;
        }
        /// <summary>
        /// Hàm lấy connections ra
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal static List<Connector> GetConnectorSinkOfDesignerItem(DesignerItem item)
        {
            // Only the first Right-oriented connector is read, as the loop breaks after it; the
            // result holds the Sink connector of each of its connections.
            List<Connector> lst = item.GetConnectors();
            List<Connector> returnLst = new List<Connector>();
            foreach (Connector con in lst)
            {
                if (con.GetInfo().Orientation == ConnectorOrientation.Right)
                {
                    foreach (var conTmp in con.Connections)
                    {

                        returnLst.Add(conTmp.Sink);
                    }
                    break;
                }
            }

            return returnLst;
        }

        internal static List<Connector> GetConnectorSourceOfDesignerItem(DesignerItem item)
        {
            // Mirror of the sink lookup: the first Left-oriented connector, yielding the Source
            // connector at the far end of each of its connections.
            List<Connector> lst = item.GetConnectors();
            List<Connector> returnLst = new List<Connector>();
            foreach (Connector con in lst)
            {
                if (con.GetInfo().Orientation == ConnectorOrientation.Left)
                {
                    foreach (var conTmp in con.Connections)
                    {

                        returnLst.Add(conTmp.Source);
                    }
                    break;
                }
            }

            return returnLst;
        }

        /// <summary>
        /// Joins the two lookups: left true gives the Source connectors of the first Left
        /// connector's connections, false the Sink connectors of the first Right connector's
        /// connections; an item with no such connector yields an empty list.
        /// </summary>
        internal static List<Connector> GetConnectorOfDesignerItem(DesignerItem item, bool left)
        {
            List<Connector> lst = item.GetConnectors();
            List<Connector> returnLst = new List<Connector>();
            foreach (Connector connector in lst)
            {
                if (left && connector.GetInfo().Orientation == ConnectorOrientation.Left)
                {
                    foreach (Connection conTmp in connector.Connections)
                    {
                        returnLst.Add(conTmp.Source);
                    }
                    break;
                }
                if (!left && connector.GetInfo().Orientation == ConnectorOrientation.Right)
                {
                    foreach (Connection conTmp in connector.Connections)
                    {
                        returnLst.Add(conTmp.Sink);
                    }
                    break;
                }
            }
            return returnLst;
        }

        /// <summary>
        /// Returns the connection list of the first connector whose orientation equals orien, or
        /// null when there is none.
        /// </summary>
        internal static List<Connection> GetConnection(DesignerItem item, ConnectorOrientation orien)
        {
            List<Connector> lst = item.GetConnectors();

            foreach (Connector con in lst)
            {
                if (con.Orientation == orien)
                {
                    return con.Connections;
                }
                if (con.Orientation == orien)
                {
                    return con.Connections;
                }
            }

            return null;

        }

        /// <summary>
        /// The item must sit directly in a DesignerCanvas; any other parent makes the cast yield
        /// null and the property access throw.
        /// </summary>
        private static bool IsPrimaryCanvas(DesignerItem item)
        {
            DesignerCanvas canvas = item.Parent as DesignerCanvas;

            return canvas.IsPrimary;
        }

        /// <summary>
        /// Hands control back from a finished sub canvas: the canvas leaves table, the owner's
        /// start button is shown again, and the tab holding the owner is selected. arrCanvas must
        /// be in tab order, since a canvas's index in it becomes SelectedIndex. Returns null, after
        /// the same changes, when no listed canvas contains the owner.
        /// </summary>
        internal static DesignerItem OwnerDesignerItem(DesignerItem item, List<DesignerCanvas> arrCanvas, TabControl control)
        {
            DesignerCanvas canvas = item.Parent as DesignerCanvas;
            DesignerItem designer = canvas.OwnerDesignerItem;
            table.Remove(canvas);
            // Showing the start button goes through the collection-aware setter, so the owner
            // re-enters its canvas's HsCollection; when its RefCanvas.FlagRan is set, its
            // countdown resumes instead of restarting.
            TokenSupport.SetVisibilityBtnInDesignerItem(designer, Visibility.Visible, btnDieuKhien.btnStart);
            foreach (DesignerCanvas testC in arrCanvas)
            {
                if (CheckDesignerItemInCanvas(testC, designer))
                {
                    control.SelectedIndex = arrCanvas.IndexOf(testC);
                    return designer;
                }
            }
            return null;
        }

        /// <summary>
        /// Membership is by ID rather than by reference, so any item with an equal ID counts as
        /// present.
        /// </summary>
        private static bool CheckDesignerItemInCanvas(DesignerCanvas canvas, DesignerItem item)
        {
            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    var tmp = a as DesignerItem;
                    if (tmp.ID.Equals(item.ID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first Button in the item's content canvas whose Name contains the enum name,
        /// e.g. btnStart matches btnStart0315427281 as built by MapButton, sets its visibility and
        /// stops. flag is true only for Visible, so Hidden and Collapsed both count as off. For
        /// btnSubNet flag goes to FlagBtnSub; for btnStart it drives Status, HsCollection
        /// membership and the countdown; for other buttons only visibility changes.
        /// </summary>
        internal static void SetVisibilityBtnInDesignerItem(DesignerItem item,
            Visibility visib,
            btnDieuKhien btn)
        {
            bool flag = false;
            DesignerCanvas canvas = item.Parent as DesignerCanvas;
            // The item's Content must be a Canvas; any other content makes the cast null and the
            // loop throw.
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Button)
                {
                    if ((a as Button).Name.Contains(btn.ToString()))
                    {

                        (a as Button).Visibility = visib;
                        if (visib == Visibility.Visible)
                        {
                            flag = true;
                        }
                        if (btn == btnDieuKhien.btnSubNet)
                        {
                            item.FlagBtnSub = flag;
                        }
                        else if (btn == btnDieuKhien.btnStart)
                        {
                            item.Status = flag;
                            if (flag)
                            {
                                canvas.HsCollection.Add(item);
                                // FlagRan marks a sub canvas that CallItemAuto has just run; the
                                // owner then resumes its countdown with StartTimeNoColor and the
                                // mark is cleared. Otherwise TimeMaxCount is refilled from TimeMax
                                // before StartTime, so each fresh start counts the full time.
                                if (item.RefCanvas != null && item.RefCanvas.FlagRan)
                                {
                                    item.RefCanvas.FlagRan = false;
                                    item.StartTimeNoColor();
                                }
                                else
                                {
                                    item.TimeMaxCount = item.TimeMax;
                                    item.StartTime();
                                }
                                // Removed first, so an item started again is not subscribed twice.
                                item.CustomTimerEvent -= item_CustomTimerEvent;
                                item.CustomTimerEvent += new EventHandler<CustomTimerEventArgs>(item_CustomTimerEvent);

                            }
                            else
                            {
                                canvas.HsCollection.Remove(item);
                                // StopTime runs only when the item has a Timer, so closing an item
                                // whose countdown never started is allowed.
                                if (btn == btnDieuKhien.btnStart && item.Timer != null)
                                {
                                    item.StopTime();
                                }
                            }
                        }
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Subscribed to each started task's countdown. An event with FlagTime false stops the
        /// shared auto timer, so an auto run halts there; an event with FlagTime true changes
        /// nothing.
        /// </summary>
        private static void item_CustomTimerEvent(object sender, CustomTimerEventArgs e)
        {
            if (!e.FlagTime)
            {
                if (timer != null)
                {
                    timer.Stop();
                }
            }

        }

        /// <summary>
        /// Same search and effects as the overload above, but Status, FlagBtnSub, HsCollection
        /// membership and the countdown follow the status argument instead of the visibility, so a
        /// button can be shown while the item counts as inactive, or the reverse.
        /// </summary>
        internal static void SetVisibilityBtnInDesignerItem(DesignerItem item,
    Visibility visib,
    btnDieuKhien btn, bool status)
        {

            DesignerCanvas canvas = item.Parent as DesignerCanvas;
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Button)
                {
                    if ((a as Button).Name.Contains(btn.ToString()))
                    {

                        (a as Button).Visibility = visib;
                        if (btn == btnDieuKhien.btnSubNet)
                        {
                            item.FlagBtnSub = status;
                        }
                        else if (btn == btnDieuKhien.btnStart)
                        {
                            item.Status = status;
                            if (status)
                            {
                                canvas.HsCollection.Add(item);
                                if (item.RefCanvas != null && item.RefCanvas.FlagRan)
                                {
                                    item.RefCanvas.FlagRan = false;
                                    item.StartTimeNoColor();
                                }
                                else
                                {
                                    item.TimeMaxCount = item.TimeMax;
                                    item.StartTime();
                                }
                                item.CustomTimerEvent -= item_CustomTimerEvent;
                                item.CustomTimerEvent += new EventHandler<CustomTimerEventArgs>(item_CustomTimerEvent);
                            }
                            else
                            {
                                canvas.HsCollection.Remove(item);
                                if (btn == btnDieuKhien.btnStart && item.Timer != null)
                                {
                                    item.StopTime();
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the single-item overload to each item; for btnStart that starts or stops each
        /// item's countdown in turn.
        /// </summary>
        internal static void SetVisibilityBtnInDesignerItem(List<DesignerItem> item,
            Visibility visib,
            btnDieuKhien btn)
        {
            foreach (DesignerItem i in item)
            {
                TokenSupport.SetVisibilityBtnInDesignerItem(i, visib, btn);
            }
        }

        /// <summary>
        /// Shows or hides a Condition's token ellipse, found by a Name containing the enum name.
        /// Only Hidden clears Status and removes the item from HsPlace; Visible and Collapsed both
        /// set Status and add it. With no matching ellipse nothing changes.
        /// </summary>
        internal static void SetVisibilityTokenInDesignerItem(DesignerItem item, Visibility visib, btnDieuKhien btn)
        {
            DesignerCanvas canvas = item.Parent as DesignerCanvas;
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Ellipse)
                {
                    if ((a as Ellipse).Name.Contains(btn.ToString()))
                    {
                        (a as Ellipse).Visibility = visib;
                        if (visib == Visibility.Hidden)
                        {
                            item.Status = false;
                            canvas.HsPlace.Remove(item);
                        }
                        else
                        {
                            item.Status = true;
                            canvas.HsPlace.Add(item);
                        }
                        break;
                    }
                }

            }
        }

        internal static void SetVisibilityTokenInDesignerItem(List<DesignerItem> item,
    Visibility visib,
    btnDieuKhien btn)
        {
            foreach (DesignerItem i in item)
            {
                TokenSupport.SetVisibilityTokenInDesignerItem(i, visib, btn);
            }
        }

        /// <summary>
        /// The next button is looked up by name in the connection's applied template; if FindName
        /// finds nothing, neither Status nor HsCollection changes. Any visibility other than Hidden
        /// counts as on.
        /// </summary>
        internal static void SetVisibilityBtnInConnection(Connection connection, Visibility visib)
        {
            DesignerCanvas canvas = connection.Parent as DesignerCanvas;
            Button button = connection.Template.FindName("btnNextConnection", connection) as Button;
            if (button != null)
            {
                button.Visibility = visib;
                if (visib == Visibility.Hidden)
                {
                    connection.Status = false;
                    canvas.HsCollection.Remove(connection);
                }
                else
                {
                    connection.Status = true;
                    canvas.HsCollection.Add(connection);
                }
            }

        }

        internal static void SetVisibilityBtnInConnection(List<Connection> connection,
            Visibility visib)
        {
            foreach (Connection i in connection)
            {
                TokenSupport.SetVisibilityBtnInConnection(i, visib);
            }
        }



        /// <summary>
        /// Each of these tests one of JoinCode or SplitCode against a single value.
        /// </summary>
        private static bool isAndJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND;
        }

        private static bool isOrJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR;
        }

        private static bool isXorJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR;
        }

        private static bool isAndSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.AND;
        }

        private static bool isOrSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.OR;
        }

        private static bool isXorSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.XOR;
        }
        /// <summary>
        /// A Condition is the only type handled with a token ellipse instead of a start button.
        /// </summary>
        private static bool is1Place(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.Condition;
        }

        /// <summary>
        /// The list form is true only when every entry passes, and also for an empty list, which
        /// matters where CheckLawItem passes a StartPoint's outgoing list or a StopPoint's incoming
        /// list.
        /// </summary>
        private static bool is1Place(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is1Place(a))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The numbered predicates each fix TaskType, JoinCode and SplitCode together, and no two
        /// fix the same three values, so an item matches at most one of them; each list form needs
        /// every entry to match and is true for an empty list.
        /// </summary>
        private static bool is2Atomic(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.AtomicTask
                 && item.SplitCode == SplitJoinType.NONE
                 && item.JoinCode == SplitJoinType.NONE;
        }

        private static bool is2Atomic(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is2Atomic(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is3Composite(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.CompositeTask
             && item.SplitCode == SplitJoinType.NONE
             && item.JoinCode == SplitJoinType.NONE;
        }

        private static bool is3Composite(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is3Composite(a))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Example: an AtomicTask with JoinCode AND and SplitCode NONE matches is4AtomicAndJoin and
        /// no other numbered predicate; with SplitCode OR it matches is42AndAtomicOr instead.
        /// </summary>
        private static bool is4AtomicAndJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
                && item.SplitCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is4AtomicAndJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is4AtomicAndJoin(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is5AtomicOrJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
                && item.SplitCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is5AtomicOrJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is5AtomicOrJoin(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is6AtomicXorJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
                && item.SplitCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is6AtomicXorJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is6AtomicXorJoin(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is7CompositeAndJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
            && item.SplitCode == SplitJoinType.NONE
            && item.TaskType == TaskTypeEnum.CompositeTask;
        }


        private static bool is7CompositeAndJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is7CompositeAndJoin(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is8CompositeOrJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
            && item.SplitCode == SplitJoinType.NONE
            && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is8CompositeOrJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is8CompositeOrJoin(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is9CompositeXorJoin(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
            && item.SplitCode == SplitJoinType.NONE
            && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is9CompositeXorJoin(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is9CompositeXorJoin(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is10AtomicAndSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.AND
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is10AtomicAndSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is10AtomicAndSplit(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is11AtomicOrSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.OR
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is11AtomicOrSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is11AtomicOrSplit(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is12AtomicXorSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.XOR
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is12AtomicXorSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is12AtomicXorSplit(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is13CompositeAndSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.AND
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is13CompositeAndSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is13CompositeAndSplit(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is14CompositeOrSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.OR
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is14CompositeOrSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is14CompositeOrSplit(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is15CompositeXorSplit(DesignerItem item)
        {
            return item.SplitCode == SplitJoinType.XOR
                && item.JoinCode == SplitJoinType.NONE
                && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is15CompositeXorSplit(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is15CompositeXorSplit(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is41AndAtomicAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
             && item.SplitCode == SplitJoinType.AND
             && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is41AndAtomicAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is41AndAtomicAnd(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is42AndAtomicOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is42AndAtomicOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is42AndAtomicOr(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is43AndAtomicXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is43AndAtomicXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is43AndAtomicXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is44AndCompositeAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
             && item.SplitCode == SplitJoinType.AND
                && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is44AndCompositeAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is44AndCompositeAnd(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is45AndCompositeOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is45AndCompositeOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is45AndCompositeOr(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is46AndCompositeXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.AND
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is46AndCompositeXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is46AndCompositeXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is51OrAtomicAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
             && item.SplitCode == SplitJoinType.AND
             && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is51OrAtomicAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is51OrAtomicAnd(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is52OrAtomicOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is52OrAtomicOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is52OrAtomicOr(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is53OrAtomicXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is53OrAtomicXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is53OrAtomicXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is54OrCompositeAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
             && item.SplitCode == SplitJoinType.AND
             && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is54OrCompositeAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is54OrCompositeAnd(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is55OrCompositeOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is55OrCompositeOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is55OrCompositeOr(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is56OrCompositeXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.OR
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is56OrCompositeXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is56OrCompositeXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is61XorAtomicAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
             && item.SplitCode == SplitJoinType.AND
             && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is61XorAtomicAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is61XorAtomicAnd(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool is62XorAtomicOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is62XorAtomicOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is62XorAtomicOr(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is63XorAtomicXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.AtomicTask;
        }

        private static bool is63XorAtomicXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is63XorAtomicXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is64XorCompositeAnd(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
             && item.SplitCode == SplitJoinType.AND
             && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is64XorCompositeAnd(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is64XorCompositeAnd(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is65XorCompositeOr(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
               && item.SplitCode == SplitJoinType.OR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is65XorCompositeOr(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is65XorCompositeOr(a))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool is66XorCompositeXor(DesignerItem item)
        {
            return item.JoinCode == SplitJoinType.XOR
               && item.SplitCode == SplitJoinType.XOR
               && item.TaskType == TaskTypeEnum.CompositeTask;
        }

        private static bool is66XorCompositeXor(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!is66XorCompositeXor(a))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The is test gives false for null as well as for any non-Connection object.
        /// </summary>
        private static bool isLine(Object line)
        {
            return line is Connection;

        }

        private static bool isStopPoint(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.StopPoint;
        }

        /// <summary>
        /// StopPoint or Condition: the only kinds a split task may lead to in CheckLawItem. The
        /// list form is true when every entry qualifies, and for an empty list.
        /// </summary>
        private static bool isStopPointOrPlace(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.StopPoint || item.TaskType == TaskTypeEnum.Condition;
        }


        private static bool isStopPointOrPlace(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!isStopPointOrPlace(a))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool isStartPoint(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.StartPoint;
        }

        /// <summary>
        /// StartPoint or Condition: the kinds CheckLawItem accepts in front of a join task, with
        /// the same empty-list result in the list form.
        /// </summary>
        private static bool isStartPointOrPlace(DesignerItem item)
        {
            return item.TaskType == TaskTypeEnum.StartPoint || item.TaskType == TaskTypeEnum.Condition;
        }

        private static bool isStartPointOrPlace(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (!isStartPointOrPlace(a))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as any entry is a StopPoint; CheckLawItem uses it to reject an AND split
        /// that reaches a StopPoint.
        /// </summary>
        private static bool isStopPointInList(List<DesignerItem> item)
        {
            foreach (DesignerItem a in item)
            {
                if (isStopPoint(a))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gán một số sự kiện cho các buttons
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="selectItem"></param>
        /// <param name="txtName"></param>
        internal static void MapButton(Canvas canvas, Control diCanvas, DesignerItem selectItem, TextBlock txtName)
        {
            // Each control gets a name made of its role prefix, the time as hhmmss and a number
            // below 10000, e.g. btnStart0315427281; the prefix is what the visibility setters
            // match with Contains, and the suffix varies the names between items.
            Random random = new Random();
            //button chuyen qua task khac 
            Button nextTask = new Button();
            nextTask.Name = "btnStart" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //button chuyen qua sub
            Button subTask = new Button();
            subTask.Name = "btnSubNet" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //button chuyen qua resource
            Button resourceTask = new Button();
            resourceTask.Name = "btnResource" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Button chuyen qua showError
            Button alert = new Button();
            alert.Name = "btnAlert" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Ten cua task
            txtName.Name = "nameTask" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Time limit;
            TextBlock time = new TextBlock();
            time.Name = "time" + DateTime.Now.ToString("hhmmss") + random.Next(10000);
            time.TextAlignment = System.Windows.TextAlignment.Center;
            time.TextWrapping = System.Windows.TextWrapping.Wrap;
            time.Width = 40;

            // Binding the text to MsgTime shows the countdown as the item updates that property;
            // the alert tooltip likewise follows MsgError, the text the checks append to.
            Binding txtTimeTmp = new Binding("MsgTime");
            txtTimeTmp.Source = selectItem;
            time.SetBinding(TextBlock.TextProperty, txtTimeTmp);

            // Error Message
            Binding errorTmp = new Binding("MsgError");
            errorTmp.Source = selectItem;
            alert.SetBinding(Button.ToolTipProperty, errorTmp);
            resourceTask.ToolTip = toolTipResource;
            nextTask.ToolTip = toolTipNext;
            subTask.ToolTip = toolTipSub;

            //map voi cac command co san
            subTask.Command = WorkFlowTabControl.PresentationSub;
            nextTask.Command = WorkFlowTabControl.NextTask;
            resourceTask.Command = WorkFlowTabControl.Resource;
            alert.Command = WorkFlowTabControl.Alert;

            // FindResource searches from diCanvas up through the resource tree and throws when a
            // key is missing; the as casts give null for a resource of another type.
            nextTask.Template = diCanvas.FindResource(iconNextTask) as ControlTemplate;
            subTask.Template = diCanvas.FindResource(iconSub) as ControlTemplate;
            resourceTask.Template = diCanvas.FindResource(iconResource) as ControlTemplate;
            alert.Template = diCanvas.FindResource(iconAlert) as ControlTemplate;

            // get icon
            Path arrow = diCanvas.FindResource(stylePathNextTask) as Path;
            Path subPath = diCanvas.FindResource(stylePathSub) as Path;
            Path resourcePath = diCanvas.FindResource(stylePathResource) as Path;
            Path alertPath = diCanvas.FindResource(stylePathAlert) as Path;

            Debug.Assert(arrow != null, "arrow != null");
            // The negative offsets pull the arrow and sub icons up and left inside their buttons'
            // content canvases; Debug.Assert only checks in debug builds.
            Canvas.SetLeft(arrow, -13);
            Canvas.SetTop(arrow, -3);

            Debug.Assert(subPath != null, "subPath != null");
            Canvas.SetLeft(subPath, -15);
            Canvas.SetTop(subPath, -5);

            Debug.Assert(resourcePath != null, "iconResource != null");
            //set toa do cho button Resource
            Canvas.SetTop(resourceTask, 5);
            // This left offset is replaced further down by one centred on the item's width.
            Canvas.SetLeft(resourceTask, 5);


            // canvas chua icon ke tiep
            Canvas canvasIcon = new Canvas();
            canvasIcon.Children.Add(arrow);

            // canvas chua icon sub
            Canvas canvasSub = new Canvas();
            canvasSub.Children.Add(subPath);

            Canvas canvasResource = new Canvas();
            canvasResource.Children.Add(resourcePath);

            Canvas canvasAlert = new Canvas();
            canvasAlert.Children.Add(alertPath);

            //de an ban dau
            nextTask.Visibility = Visibility.Hidden;
            // Every control button starts hidden, so nothing can be fired until a run opens the
            // item; only the resource button's visibility is decided below, from EncodeBase64.
            subTask.Visibility = Visibility.Hidden;
            alert.Visibility = Visibility.Hidden;

            //gan content
            nextTask.Content = canvasIcon;
            subTask.Content = canvasSub;
            resourceTask.Content = canvasResource;
            alert.Content = canvasAlert;

            //set properties cho textbox
            txtName.TextWrapping = TextWrapping.Wrap;
            txtName.Width = 80;
            txtName.TextAlignment = System.Windows.TextAlignment.Center;
            // The 80-wide name text is centred under the item: Width 100 gives 100 / 2 - 40 = 10.
            // An item whose Width is unset (NaN) gets -20 instead.
            double offSetLeft = double.IsNaN(selectItem.Width) ? -20 : selectItem.Width / 2 - 40;
            Canvas.SetLeft(txtName, offSetLeft);
            Canvas.SetTop(txtName, 45);

            //set vi tri cua Nexttask va subTask
            Canvas.SetTop(nextTask, 25);
            Canvas.SetTop(subTask, 25);
            Canvas.SetTop(resourceTask, -32);
            // Width / 2 - 15 places the resource button against the item's middle, e.g. 15 for
            // Width 60.
            Canvas.SetLeft(resourceTask, selectItem.Width / 2 - 15);
            Canvas.SetTop(time, 10);
            Canvas.SetTop(alert, 3);

            // Items without a join put the next button at their right edge (40 when Width is
            // unset) and the alert and time at the top-left; items with a join move the alert to a
            // quarter of the width plus 2 (22 for Width 80) and the time to 20.
            if (selectItem.JoinCode == SplitJoinType.NONE || (selectItem.JoinCode == SplitJoinType.NONE && selectItem.SplitCode == SplitJoinType.NONE))
            {
                double nextTaskLeft = double.IsNaN(selectItem.Width) ? 40 : selectItem.Width;
                Canvas.SetLeft(nextTask, nextTaskLeft);// them hoac -10 vi goc nam o trong cong 5 la o chính giua
                Canvas.SetLeft(subTask, -20);// width button // them hoac nho di hinh thang
                Canvas.SetLeft(alert, 3);
                Canvas.SetLeft(time, 0);
                // The resource button shows only when a file is embedded as Base64; a path in
                // ResourcePath alone does not show it here.
                if (!selectItem.EncodeBase64.Equals(string.Empty))
                {
                    resourceTask.Visibility = Visibility.Visible;
                }
                else
                {
                    resourceTask.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                Canvas.SetLeft(nextTask, selectItem.Width);
                Canvas.SetLeft(subTask, -20);
                Canvas.SetLeft(alert, selectItem.Width / 4 + 2);
                Canvas.SetLeft(time, 20);// Cach ra icon
                if (!selectItem.EncodeBase64.Equals(string.Empty))
                {
                    resourceTask.Visibility = Visibility.Visible;
                }
                else
                {
                    resourceTask.Visibility = Visibility.Hidden;
                }
            }
            //condition thi khong cho xuat hien time 
            if (selectItem.TaskType == TaskTypeEnum.Condition)
            {
                time.Visibility = Visibility.Hidden;
            }
            // With hit testing off, clicks on the time and name text reach the item underneath.
            time.IsHitTestVisible = false;
            txtName.IsHitTestVisible = false;
            //Dua vao canvas
            canvas.Children.Add(nextTask);
            canvas.Children.Add(subTask);
            canvas.Children.Add(resourceTask);
            canvas.Children.Add(alert);
            canvas.Children.Add(txtName);
            canvas.Children.Add(time);
        }
        /// <summary>
        /// Variant for items on a DesignerCanvas: besides the controls of the other overload it
        /// adds a document button, binds the name text to TaskName and fills MsgTime, and it uses
        /// fixed positions that do not depend on the item's width. Here the resource button starts
        /// hidden whatever EncodeBase64 holds, and the time text is added to the canvas before the
        /// other controls.
        /// </summary>
        internal static void MapButton(Canvas canvas, DesignerCanvas diCanvas, TextBlock txtName, DesignerItem item)
        {
            Random random = new Random();
            //button chuyen qua task khac 
            Button nextTask = new Button();
            nextTask.Name = "btnStart" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //button chuyen qua sub
            Button subTask = new Button();
            subTask.Name = "btnSubNet" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //button chuyen qua resource
            Button resourceTask = new Button();
            resourceTask.Name = "btnResource" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Button chuyen qua showError
            Button alert = new Button();
            alert.Name = "btnAlert" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Button chuyen qua hien thi tai lieu
            Button btnDocument = new Button();
            btnDocument.Name = "btnDocument" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Ten cua task
            txtName.Name = "nameTask" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            //Time limit;
            TextBlock time = new TextBlock();
            time.Name = "time" + DateTime.Now.ToString("hhmmss") + random.Next(10000);

            Binding txtTimeTmp = new Binding("MsgTime");
            txtTimeTmp.Source = item;
            time.SetBinding(TextBlock.TextProperty, txtTimeTmp);

            // Unlike the other overload, the name text follows TaskName through a binding, so
            // renaming the item updates it.
            Binding txtNameTmp = new Binding("TaskName");
            txtNameTmp.Source = item;
            txtName.SetBinding(TextBlock.TextProperty, txtNameTmp);

            time.TextWrapping = System.Windows.TextWrapping.Wrap;
            time.TextAlignment = System.Windows.TextAlignment.Center;
            time.Width = 40;
            Canvas.SetTop(time, 10);
            Canvas.SetLeft(time, 0);
            canvas.Children.Add(time);
            // MsgTime is set after the binding exists, so the time text shows TimeMax/TimeMax at
            // once, e.g. 10/10 for TimeMax 10.
            item.MsgTime = item.TimeMax.ToString() + "/" + item.TimeMax.ToString();
            // Error Message
            Binding errorTmp = new Binding("MsgError");
            errorTmp.Source = item;
            alert.SetBinding(Button.ToolTipProperty, errorTmp);
            resourceTask.ToolTip = toolTipResource;
            nextTask.ToolTip = toolTipNext;
            subTask.ToolTip = toolTipSub;

            //map voi cac command co san
            subTask.Command = WorkFlowTabControl.PresentationSub;
            nextTask.Command = WorkFlowTabControl.NextTask;
            resourceTask.Command = WorkFlowTabControl.Resource;
            alert.Command = WorkFlowTabControl.Alert;
            // Only this overload builds the document button and wires it to
            // WorkFlowTabControl.Document; like the others it starts hidden.
            btnDocument.Command = WorkFlowTabControl.Document;

            nextTask.Template = diCanvas.FindResource(iconNextTask) as ControlTemplate;
            subTask.Template = diCanvas.FindResource(iconSub) as ControlTemplate;
            resourceTask.Template = diCanvas.FindResource(iconResource) as ControlTemplate;
            alert.Template = diCanvas.FindResource(iconAlert) as ControlTemplate;
            btnDocument.Template = diCanvas.FindResource(iconDocument) as ControlTemplate;

            // get icon
            Path arrow = diCanvas.FindResource(stylePathNextTask) as Path;
            Path subPath = diCanvas.FindResource(stylePathSub) as Path;
            Path resourcePath = diCanvas.FindResource(stylePathResource) as Path;
            Path alertPath = diCanvas.FindResource(stylePathAlert) as Path;
            Path documentPath = diCanvas.FindResource(stylePathDocument) as Path;
            // canvas chua icon ke tiep
            Canvas canvasIcon = new Canvas();
            canvasIcon.Children.Add(arrow);

            // canvas chua icon sub
            Canvas canvasSub = new Canvas();
            canvasSub.Children.Add(subPath);
            // canvas chua resourece
            Canvas canvasResource = new Canvas();
            canvasResource.Children.Add(resourcePath);
            //canvas chua loi
            Canvas canvasAlert = new Canvas();
            canvasAlert.Children.Add(alertPath);
            //Canvas chua tai lieu
            Canvas canvasDocument = new Canvas();
            canvasDocument.Children.Add(documentPath);

            //de an ban dau
            nextTask.Visibility = Visibility.Hidden;
            subTask.Visibility = Visibility.Hidden;
            resourceTask.Visibility = Visibility.Hidden;
            alert.Visibility = Visibility.Hidden;
            btnDocument.Visibility = Visibility.Hidden;

            //gan content
            nextTask.Content = canvasIcon;
            subTask.Content = canvasSub;
            resourceTask.Content = canvasResource;
            alert.Content = canvasAlert;
            btnDocument.Content = canvasDocument;

            //set vi tri
            Canvas.SetLeft(nextTask, 40);
            Canvas.SetTop(nextTask, 25);

            Canvas.SetLeft(subTask, -20);// width button // them hoac nho di hinh thang
            Canvas.SetTop(subTask, 25);

            Canvas.SetLeft(resourceTask, 7);
            Canvas.SetTop(resourceTask, -32);
            // Z-index 10 keeps the resource button above the other children of the content canvas.
            Panel.SetZIndex(resourceTask, 10);

            Canvas.SetTop(alert, 3);
            Canvas.SetLeft(alert, 3);
            Canvas.SetTop(btnDocument, 0);
            Canvas.SetLeft(btnDocument, 0);
            //set properties cho textbox
            txtName.TextWrapping = TextWrapping.Wrap;
            txtName.Width = 80;
            txtName.TextAlignment = System.Windows.TextAlignment.Center;

            Canvas.SetLeft(txtName, -20);
            Canvas.SetTop(txtName, 45);

            if (item.TaskType.Equals(TaskTypeEnum.Condition))
            {
                time.Visibility = Visibility.Hidden;
            }
            time.IsHitTestVisible = false;
            txtName.IsHitTestVisible = false;
            //them vao canvas
            canvas.Children.Add(nextTask);
            canvas.Children.Add(subTask);
            canvas.Children.Add(resourceTask);
            canvas.Children.Add(alert);
            canvas.Children.Add(btnDocument);
            canvas.Children.Add(txtName);

        }
        /// <summary>
        /// Open file dinh kem cho task
        /// </summary>
        /// <param name="item"></param>
        internal static void OpenResource(DesignerItem item)
        {
            // A file on disk comes first: a non-empty ResourcePath that exists is opened by its
            // extension. Otherwise an embedded copy is used when both EncodeBase64 and
            // OriginFileType are non-empty; the warning appears only when neither source is
            // usable.
            if (item.ResourcePath != string.Empty && File.Exists(item.ResourcePath))
            {
                string extension = System.IO.Path.GetExtension(item.ResourcePath);

                switch (extension)
                {
                    case ".doc":
                    case ".docx":
                        FormWordReader formWordReader = new FormWordReader(item.ResourcePath);
                        formWordReader.ShowDialog();
                        break;
                    // Only the PDF reader is wrapped in a try: any exception from creating or
                    // showing it is reported as a missing reader library.
                    case ".pdf":
                        try
                        {
                            FormPDFReader formPDFReader = new FormPDFReader(item.ResourcePath);
                            formPDFReader.ShowDialog();
                        }
                        catch (Exception)
                        {

                            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Máy tính bạn chưa cài thư viện hỗ trợ của Adobe Reader.", "Lỗi!", MessageBoxButton.OK);
                        }

                        break;
                    default:
                        FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Loại File này chưa hỗ trợ!", "Lỗi!", MessageBoxButton.OK);
                        break;
                }
            }
            else if (!string.IsNullOrEmpty(item.EncodeBase64) && !string.IsNullOrEmpty(item.OriginFileType))
            {

                Base64Decoder(item.EncodeBase64, item);
            }
            else
            {

                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Bạn chưa cập nhật Resource File cho Task này!", "Cảnh Báo!", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Writes the embedded file into a WorkFlowTemp folder under the current directory and
        /// opens it with the matching reader. The name is temp, then the time to the millisecond as
        /// 17 digits, then OriginFileType such as .pdf, so each call writes a new file and none is
        /// deleted here. Types other than .doc, .docx and .pdf are written but not opened.
        /// </summary>
        internal static void Base64Decoder(string encodedString, DesignerItem item)
        {
            string path = Environment.CurrentDirectory;
            string parrentPath = path + "\\WorkFlowTemp";
            if (!Directory.Exists(parrentPath))
            {
                Directory.CreateDirectory(parrentPath);
            }
            string extensionFile = item.OriginFileType;
            string fileName = TokenSupport.Generate_FileNameByOnTimer() + extensionFile;//Generate file.extension;
            string pathFile = System.IO.Path.Combine(parrentPath, fileName);
            // When a file with that name already exists it is opened as it is, without being
            // rewritten.
            if (!File.Exists(pathFile))
            {
                {
                    /* Create a new instance of System.IO.FileStream to create
            * file at specified location.
            * FileMode.Create enumeration value specifies that operating system
            * should create a new file, if the file already exists it will be
            * overwritten.
            */
                    FileStream stream = new FileStream(pathFile, FileMode.Create, FileAccess.ReadWrite);
                    /* Since base64 encoded string is 4/3 times larger than the duration data,
             * we have taken 4 characters from string at a time for decoding.
             * Convert.FromBase64String() converts 4 characters to its duration string,
             * which is 3 characters long.
             * We have used while loop to iterate through the string.
             */
                    int duration = 4;
                    // Padded Base64 always has a length that is a multiple of four, so each
                    // Substring takes one whole group; a group decodes to three bytes, or fewer
                    // when it ends in = padding.
                    for (int index = 0; index < encodedString.Length;)
                    {
                        string temp = encodedString.Substring(index, duration);
                        index += duration;
                        byte[] data = Convert.FromBase64String(temp);
                        stream.Write(data, 0, data.Length);
                    }
                    /* System.IO.FileStream.Close() method calls Flush() method internally,
             * which clears all buffers for a stream and causes any buffered data to
             * be written to the file. */
                    stream.Close();
                    stream.Dispose();
                }
            }
            switch (extensionFile)
            {
                case ".doc":
                case ".docx":
                    {
                        FormWordReader formWordReader = new FormWordReader(pathFile);
                        formWordReader.ShowDialog();
                        break;
                    }
                case ".pdf":
                    {
                        // Unlike OpenResource, an exception from the PDF reader is not caught
                        // here.
                        FormPDFReader formPDFReader = new FormPDFReader(pathFile);
                        formPDFReader.ShowDialog();
                        break;
                    }
                default:
                    break;
            }

        }
        internal static string Generate_FileNameByOnTimer()
        {
            // Date and milliseconds too, so no earlier task's file in WorkFlowTemp has this name.
            return "temp" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }
        /// <summary>
        /// Fires one item and moves the tokens on. Nothing happens unless current.FlagRunSub is
        /// true, which CallItemAuto clears while the item's sub net runs. The branches, tested in
        /// order, are: a StartPoint; an item whose first successor is a StopPoint; no join and no
        /// split; a split only; a join only; both. Each closes current and usually its incoming
        /// neighbours, then opens what follows according to the split code.
        /// </summary>
        internal static void ExecuteTaskCurrent(DesignerItem current, List<DesignerCanvas> arrCanvas, TabControl control)
        {
            DesignerCanvas canvas = current.Parent as DesignerCanvas;
            if (current.FlagRunSub)
            {

                if (current.TaskType == TaskTypeEnum.StartPoint)
                {
                    // Starting a canvas gives it fresh HsCollection and HsPlace sets and adds it
                    // to table, whose last element the auto step reads; the StartPoint's
                    // successors are then opened.
                    runningFlag = true;
                    canvas.HsCollection = new HashSet<UIElement>();
                    canvas.HsPlace = new HashSet<DesignerItem>();
                    table.Add(canvas);
                    SetActive(GetDesignerItemInOut(current, false), true);
                }
                else if (GetDesignerItemInOut(current, false)[0].TaskType == TaskTypeEnum.StopPoint)
                {
                    //task ngay sau chi co mot cho di toi stopPoint;
                    //xet trường hợp ở sau task có thể là condition mà condition khuyên đi tiếp điều kiện phía saun nữa
                    if (is1Place(GetDesignerItemInOut(current, true)))
                    {
                        // Incoming Conditions lose their token only when every incoming item is a
                        // Condition; a mixed set is left as it is.
                        SetActive(GetDesignerItemInOut(current, true), false);//han che mo ta cac connection co cung phia source
                    }
                    // With no split current just closes and control falls through to the
                    // end-of-net handling below; with a split the branch opens successors and
                    // returns without reaching it.
                    if (current.SplitCode == SplitJoinType.NONE)
                    {
                        SetActive(current, false);
                    }
                    else
                    {
                        //task ngay truoc co kha nhieu cho di ra;
                        SetActive(current, false);
                        List<DesignerItem> lstSink = GetDesignerItemInOut(current, false);
                        // AND opens every successor and the items after each; a successor whose
                        // first follower has a join is re-evaluated by ProcessAfterTaskCurrent so
                        // the join opens only when its own rule allows. A StopPoint successor is
                        // tested first, so its empty follower list is never indexed.
                        if (current.SplitCode == SplitJoinType.AND)//cho chay ke tiep
                        {
                            foreach (DesignerItem sinkItem in lstSink)
                            {
                                SetActive(sinkItem, true);
                                SetActive(GetDesignerItemInOut(sinkItem, false), true);//set nguyen visibility cua connection va designerItem ke ben
                                if (sinkItem.TaskType == TaskTypeEnum.StopPoint || GetDesignerItemInOut(sinkItem, false)[0].JoinCode == SplitJoinType.NONE)
                                {

                                }
                                else
                                {
                                    ProcessAfterTaskCurrent(sinkItem);
                                }
                            }
                        }
                        else//XOR/OR
                        {
                            // XOR and OR leave the choice to the outgoing connections: their next
                            // buttons open, and ExecuteConnectionCurrent carries the token on when
                            // one is fired.
                            SetActive(GetConnectionInOut(current, false), true);
                        }
                        return;
                    }

                    // Đoạn này chạy vào khi thực thi hết task trong sub!
                    if (IsPrimaryCanvas(current))
                    {
                        // On the primary canvas, reaching the StopPoint ends the whole run.
                        CheckErrorFinish();
                    }
                    else
                    {
                        // In a sub canvas the StopPoint shows its call-back button instead; in
                        // manual mode nothing further is done here.
                        SetVisibilityBtnInDesignerItemNoCollection(GetDesignerItemInOut(current, false)[0], Visibility.Visible, btnDieuKhien.btnCallBack);
                        if (flagAuto)
                        {
                            int count = table.Count - 1;
                            // In auto mode, when the running canvas still has open items or
                            // connections, the next auto step fires at once after the countdown is
                            // refilled; only when it is empty does control return to the owner.
                            if (table.ElementAt(count).HsCollection.Count != 0)
                            {
                                TokenSupport.countTimer = TokenSupport.originDelay;
                                TokenSupport.timer.Stop();
                                TokenSupport.timer.IsEnabled = false;
                                CallItemAuto(table.ElementAt(count).HsCollection, TokenSupport.arrCanvasAuto, TokenSupport.controlAuto);
                            }
                            else
                            {
                                // On return the owner may fire again (FlagRunSub true), its sub
                                // button is hidden, and CheckAllowSub decides it afresh from the
                                // owner's incoming items.
                                DesignerItem OwnerDesignerItem = TokenSupport.OwnerDesignerItem(current, arrCanvas, control);
                                if (OwnerDesignerItem != null)
                                {
                                    OwnerDesignerItem.FlagRunSub = true;
                                    SetVisibilityBtnInDesignerItemNoCollection(OwnerDesignerItem, Visibility.Hidden, btnDieuKhien.btnSubNet);
                                    CheckAllowSub(OwnerDesignerItem);
                                }
                            }
                        }
                    }
                }
                else if (current.JoinCode == SplitJoinType.NONE && current.SplitCode == SplitJoinType.NONE)
                {
                    // A plain task needs at least one outgoing and one incoming connection, since
                    // both lists are indexed at 0.
                    var nextToken = GetDesignerItemInOut(current, false)[0];
                    var preToken = GetDesignerItemInOut(current, true)[0];
                    SetActive(current, false);
                    // A Condition in front loses its token once the task fires. A Condition after
                    // it takes the token, and ProcessAfterTaskCurrent then opens the task beyond
                    // it under that task's join rule; any other successor is opened directly.
                    if (preToken.TaskType == TaskTypeEnum.Condition)
                    {
                        SetActive(preToken, false);

                    }
                    if (nextToken.TaskType == TaskTypeEnum.Condition)
                    {
                        SetActive(nextToken, true);
                        ProcessAfterTaskCurrent(nextToken);
                    }
                    else
                    {
                        SetActive(GetDesignerItemInOut(current, false), true);
                    }
                }
                else if (current.JoinCode == SplitJoinType.NONE && current.SplitCode != SplitJoinType.NONE)
                {
                    // A split-only task takes the token of its first incoming item, then opens
                    // branches: all of them with their followers for AND, the outgoing connections
                    // for XOR and OR.
                    var preToken = GetDesignerItemInOut(current, true)[0];
                    SetActive(preToken, false);
                    SetActive(current, false);
                    List<DesignerItem> lstSink = GetDesignerItemInOut(current, false);
                    if (current.SplitCode == SplitJoinType.AND)//cho chay ke tiep
                    {
                        foreach (DesignerItem sinkItem in lstSink)
                        {
                            SetActive(sinkItem, true);
                            SetActive(GetDesignerItemInOut(sinkItem, false), true);//set nguyen visibility cua connection va designerItem ke ben
                            // Each AND successor needs an outgoing connection here, since its
                            // first follower is read to see whether that follower has a join.
                            if (GetDesignerItemInOut(sinkItem, false)[0].JoinCode == SplitJoinType.NONE)
                            {

                            }
                            else
                            {
                                ProcessAfterTaskCurrent(sinkItem);
                            }
                        }
                    }
                    else//XOR/OR
                    {
                        SetActive(GetConnectionInOut(current, false), true);
                    }
                }
                else if (current.JoinCode != SplitJoinType.NONE && current.SplitCode == SplitJoinType.NONE)
                {

                    // A join-only task closes itself and all its incoming items, opens all its
                    // successors, and for each successor that is a Condition asks
                    // ProcessAfterTaskCurrent whether the task behind it may open.
                    SetActive(current, false);
                    SetActive(GetDesignerItemInOut(current, true), false);
                    SetActive(GetDesignerItemInOut(current, false), true);
                    List<DesignerItem> lstSink = GetDesignerItemInOut(current, false);
                    foreach (var x in lstSink)
                    {
                        if (x.TaskType == TaskTypeEnum.Condition)
                        {
                            ProcessAfterTaskCurrent(x);
                        }
                    }
                }
                else
                {
                    // Join and split together: current and all incoming items close; AND opens
                    // every branch with its followers, XOR and OR open the outgoing connections.
                    // No join re-evaluation is done on this path.
                    SetActive(current, false);
                    SetActive(GetDesignerItemInOut(current, true), false);//han che mo ta cac connection co cung phia source
                    List<DesignerItem> lstSink = GetDesignerItemInOut(current, false);
                    if (current.SplitCode == SplitJoinType.AND)//cho chay ke tiep
                    {
                        foreach (DesignerItem sinkItem in lstSink)
                        {
                            SetActive(sinkItem, true);
                            SetActive(GetDesignerItemInOut(sinkItem, false), true);//set nguyen visibility cua connection va designerItem ke ben
                        }
                    }
                    else//XOR/OR
                    {
                        SetActive(GetConnectionInOut(current, false), true);
                    }
                }
            }
        }

        /// <summary>
        /// Fires one outgoing connection of a split. From an OR source only this connection closes,
        /// so the others stay open and more branches can still be taken; otherwise all of the
        /// source's outgoing connections close and a single branch is taken. Either way the sink
        /// opens along with the items after it. A StopPoint sink ends the run on the primary canvas
        /// or, in a sub canvas, takes the same return path as ExecuteTaskCurrent.
        /// </summary>
        internal static void ExecuteConnectionCurrent(Connection con, bool autoOrHand)
        {
            DesignerItem sourceItem = con.Source.ParentDesignerItem;
            DesignerItem sinkItem = con.Sink.ParentDesignerItem;
            if (sourceItem.SplitCode == SplitJoinType.OR)
            {
                SetActive(con, false);
                SetActive(sinkItem, true);
                SetActive(GetDesignerItemInOut(sinkItem, false), true);
            }
            else
            {
                SetActive(sinkItem, true);
                SetActive(GetConnectionInOut(sourceItem, false), false);
                SetActive(GetDesignerItemInOut(sinkItem, false), true);
            }
            if (isStopPoint(sinkItem))
            {
                if (IsPrimaryCanvas(sinkItem))
                {
                    CheckErrorFinish();
                }
                else
                {
                    SetVisibilityBtnInDesignerItemNoCollection(sinkItem, Visibility.Visible, btnDieuKhien.btnCallBack);
                    // auto thi phải kiểm tra xem trả lại cho sub net đúc không
                    if (flagAuto)
                    {
                        int count = table.Count - 1;
                        if (table.ElementAt(count).HsCollection.Count != 0)
                        {
                            TokenSupport.countTimer = TokenSupport.originDelay;
                            TokenSupport.timer.Stop();
                            TokenSupport.timer.IsEnabled = false;
                            CallItemAuto(table.ElementAt(count).HsCollection, TokenSupport.arrCanvasAuto, TokenSupport.controlAuto);
                        }
                        else
                        {
                            // The stored auto canvas list and tab control are used here, as this
                            // method is not passed them.
                            DesignerItem OwnerDesignerItem = TokenSupport.OwnerDesignerItem(sinkItem, TokenSupport.arrCanvasAuto, TokenSupport.controlAuto);
                            if (OwnerDesignerItem != null)
                            {
                                OwnerDesignerItem.FlagRunSub = true;
                                SetVisibilityBtnInDesignerItemNoCollection(OwnerDesignerItem, Visibility.Hidden, btnDieuKhien.btnSubNet);
                                CheckAllowSub(OwnerDesignerItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens or closes the first successor of current according to that successor's join code
        /// and the Status of all its incoming items. AND needs them all active, so 2 of 3 keeps it
        /// closed; OR always opens it; in the remaining case it closes when all are active and
        /// opens otherwise, so 1 of 2 opens it. A successor with FlagRunSub false is left
        /// untouched.
        /// </summary>
        internal static void ProcessAfterTaskCurrent(DesignerItem current)
        {
            DesignerItem nextTask = GetDesignerItemInOut(current, false)[0];
            if (nextTask.FlagRunSub)
            {
                if (nextTask.JoinCode != SplitJoinType.NONE)
                {
                    int numOfActive = TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(nextTask, true), true);
                    int tmp = numOfActive + TokenSupport.CountActiveTask(TokenSupport.GetDesignerItemInOut(nextTask, true), false);

                    if (nextTask.JoinCode == SplitJoinType.AND)
                    {
                        if (numOfActive != 0 && numOfActive == tmp)//tất cả các task trước task "nextTask" phải requần
                        {
                            SetActive(nextTask, true);
                        }
                        else
                        {
                            SetActive(nextTask, false);
                        }
                    }
                    else if (nextTask.JoinCode == SplitJoinType.OR)// chỉ yêu cầu task trước nỏ requần
                    {
                        SetActive(nextTask, true);
                    }
                    else
                    {
                        if (numOfActive == tmp)
                        {
                            SetActive(nextTask, false);
                        }
                        else
                        {
                            SetActive(nextTask, true);
                        }
                    }
                }
                else
                {
                    SetActive(nextTask, true);
                }
            }

        }
        /// <summary>
        /// Changes only the ellipse's visibility; Status and HsPlace stay as they are, as resets
        /// and alerts need.
        /// </summary>
        internal static void SetVisibilityTokenInDesignerItemNoCollection(DesignerItem item, Visibility visib, btnDieuKhien btn)
        {
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Ellipse)
                {
                    if ((a as Ellipse).Name.Contains(btn.ToString()))
                    {
                        (a as Ellipse).Visibility = visib;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Sets visibility and Status on every matching button, with no break, and leaves
        /// HsCollection, FlagBtnSub and countdowns alone; any visibility other than Hidden sets
        /// Status true. For a Condition the token ellipse follows the same visibility, so hiding an
        /// alert button also hides its token.
        /// </summary>
        internal static void SetVisibilityBtnInDesignerItemNoCollection(DesignerItem item, Visibility visib, btnDieuKhien btn)
        {
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Button)
                {
                    if ((a as Button).Name.Contains(btn.ToString()))
                    {

                        (a as Button).Visibility = visib;
                        if (visib == Visibility.Hidden)
                        {
                            item.Status = false;

                        }
                        else
                        {
                            item.Status = true;

                        }
                        //set visibilyTokenTrong dó luôn
                        if (item.TaskType == TaskTypeEnum.Condition)
                        {
                            SetVisibilityTokenInDesignerItemNoCollection(item, visib, btnDieuKhien.Token);
                        }


                    }
                }
            }
        }
        /// <summary>
        /// Connection counterpart: the next button and Status change, but HsCollection is not
        /// touched.
        /// </summary>
        internal static void SetVisibilityBtnInConnectionNoCollection(Connection connection, Visibility visib)
        {
            Button button = connection.Template.FindName("btnNextConnection", connection) as Button;
            if (button != null)
            {
                button.Visibility = visib;
                if (visib == Visibility.Hidden)
                {
                    connection.Status = false;
                }
                else
                {
                    connection.Status = true;
                }
            }

        }

        #endregion
        /// <summary>
        /// Returns every connection and item of one canvas to the idle look: next, start, sub and
        /// call-back buttons hidden, which also sets Status false and hides Condition tokens, and
        /// countdowns stopped with their colour cleared and their times reset. HsCollection and
        /// HsPlace are left as they are; the next StartPoint step replaces them.
        /// </summary>
        internal static void ResetNet(DesignerCanvas canvas)
        {
            foreach (var item in canvas.Children)
            {
                if (item is Connection)
                {
                    SetVisibilityBtnInConnectionNoCollection(item as Connection, Visibility.Hidden);
                }
                else if (item is DesignerItem)
                {
                    DesignerItem di = item as DesignerItem;
                    SetVisibilityBtnInDesignerItemNoCollection(di, Visibility.Hidden, btnDieuKhien.btnStart);

                    SetVisibilityBtnInDesignerItemNoCollection(di, Visibility.Hidden, btnDieuKhien.btnSubNet);

                    SetVisibilityBtnInDesignerItemNoCollection(di, Visibility.Hidden, btnDieuKhien.btnCallBack);
                    di.StopTimeClearColor();
                    di.ResetTime();
                }
            }
        }

        /// <summary>
        /// Full reset over all canvases: leaves auto mode, clears alerts and the running table,
        /// stops the auto timer and refills countTimer. The timer object is kept, and runningFlag
        /// is not changed here.
        /// </summary>
        internal static void ResetAllNet(List<DesignerCanvas> arrCanvas)
        {
            flagAuto = false;
            foreach (var a in arrCanvas)
            {
                ResetNet(a);
                ClearAlert(a);
            }
            TokenSupport.table.Clear();
            if (TokenSupport.timer != null)
            {
                TokenSupport.timer.Stop();
            }
            TokenSupport.countTimer = TokenSupport.originDelay;
        }

        /// <summary>
        /// Returns a value from 2 up to TimeMaxCount - 1, e.g. 2 to 9 for 10; equal bounds return
        /// 2, and a TimeMaxCount below 2 makes Random.Next throw.
        /// </summary>
        private static int RandomTime(DesignerItem item)
        {
            Random r = new Random();

            return r.Next(2, item.TimeMaxCount);
        }

        /// <summary>
        /// Index from 0 to Count - 1; an empty set gives 0, so callers check Count first, as
        /// timer_Tick and the return paths do before CallItemAuto.
        /// </summary>
        private static int RandomIndex(HashSet<UIElement> hashSet)
        {
            Random r = new Random();
            return r.Next(0, hashSet.Count);
        }

        // xử lí khi bắt đầu
        internal static void CallStart(DesignerItem startPoint, List<DesignerCanvas> arrCanvas, TabControl control)
        {
            arrCanvasAuto = arrCanvas;
            controlAuto = control;
            flagAuto = true;
            ExecuteTaskCurrent(startPoint, arrCanvas, control);

            StartTimer(TokenSupport.secondWait);
        }

        /// <summary>
        /// Fires one open element picked at random. An item whose sub button shows and which has a
        /// RefCanvas enters its sub net: the sub is marked as run, the item's incoming neighbours
        /// close, FlagRunSub and FlagBtnSub are cleared, the sub's tab is selected and its
        /// StartPoint fires. Any other item fires normally, and a Connection fires as a chosen
        /// branch.
        /// </summary>
        internal static void CallItemAuto(HashSet<UIElement> hs, List<DesignerCanvas> arrCanvas, TabControl control)
        {
            UIElement item = hs.ElementAt(RandomIndex(hs));
            if (item is DesignerItem)
            {
                DesignerItem designerItem = item as DesignerItem;
                // The index of RefCanvas in arrCanvas becomes the selected tab, so the list must
                // be in tab order; the sub's StartPoint is taken from the same list entry.
                int index = arrCanvas.IndexOf(designerItem.RefCanvas);
                if (designerItem.FlagBtnSub
                    && designerItem.RefCanvas != null)
                {
                    designerItem.RefCanvas.FlagRan = true;
                    SetActive(GetDesignerItemInOut(designerItem, true), false);
                    designerItem.FlagRunSub = false;
                    designerItem.FlagBtnSub = false;
                    control.SelectedIndex = index;
                    DesignerItem StartPoint = GetDesignerItem(arrCanvas[index], TaskTypeEnum.StartPoint);
                    ExecuteTaskCurrent(StartPoint, arrCanvas, control);
                }
                else
                {
                    ExecuteTaskCurrent(designerItem, arrCanvas, control);
                }
                // The timer runs again only after the step; timer_Tick and the return paths stop
                // it before calling here.
                timer.Start();
            }
            else
            {
                ExecuteConnectionCurrent(item as Connection, true);
                timer.Start();
            }

        }
        /// <summary>
        /// Creates a fresh one-second DispatcherTimer each time it runs in auto mode and sets both
        /// countTimer and originDelay to delay; with delay 2 the first step fires on the second
        /// tick.
        /// </summary>
        internal static void StartTimer(int delay)
        {
            if (flagAuto)
            {
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1);
                countTimer = delay;
                originDelay = delay;
                timer.Start();
                timer.Tick += timer_Tick;
            }
        }

        /// <summary>
        /// Counts down only in auto mode with a run going; once the run has stopped, the next tick
        /// stops the timer. When the count reaches 0 and table is non-empty, its last canvas is
        /// read: with open elements, the count is refilled, the timer stopped and CallItemAuto
        /// fires one and restarts it; with none open, the run stops and errorMsg is shown.
        /// </summary>
        private static void timer_Tick(object sender, EventArgs e)
        {
            if (flagAuto)
            {
                if (runningFlag)
                {
                    countTimer--;
                    if (countTimer == 0)
                    {
                        if (table.Count != 0)
                        {
                            int count = table.Count - 1;
                            if (table.ElementAt(count).HsCollection.Count != 0)
                            {
                                TokenSupport.countTimer = TokenSupport.originDelay;
                                TokenSupport.timer.Stop();
                                TokenSupport.timer.IsEnabled = false;
                                CallItemAuto(table.ElementAt(count).HsCollection, TokenSupport.arrCanvasAuto, TokenSupport.controlAuto);
                            }
                            else
                            {
                                timer.Stop();
                                timer.IsEnabled = false;
                                runningFlag = false;
                                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(errorMsg, titleErrorMsg, MessageBoxButton.OK);
                            }
                        }
                    }
                }
                else
                {
                    timer.Stop();
                }
            }
        }


        #region xu ly Checking
        /// <summary>
        /// Counts incoming and outgoing connections; StartPoint and StopPoint are exempt, and every
        /// other item needs both. A failure appends one line to MsgError: an item with 1 incoming
        /// and 0 outgoing connections gets the no-output line and returns false.
        /// </summary>
        private static bool CheckInOutItem(DesignerItem item)
        {

            bool flagReturn = true;
            int num = GetConnectionInOut(item, true).Count;
            int size = GetConnectionInOut(item, false).Count;

            if (isStartPoint(item) || isStopPoint(item))
            {

            }
            else
            {
                if (num + size == 0)
                {
                    flagReturn = false;
                    item.MsgError += flagReturn ? "" : "Chưa có đầu ra và đầu vào.\n";
                }
                else if (num > 0 && size == 0)
                {
                    flagReturn = false;
                    item.MsgError += flagReturn ? "" : "Chưa có đầu ra.\n";
                }
                else if (num == 0 && size > 0)
                {
                    flagReturn = false;
                    item.MsgError += flagReturn ? "" : "Chưa có đầu vào.\n";
                }
                else
                {
                    flagReturn = true;
                }
            }
            return flagReturn;
        }

        /// <summary>
        /// Checks placement rules and returns false at the first breach, after appending its
        /// message. A Condition may not have a StartPoint as its first incoming item or a StopPoint
        /// as its first outgoing one. A StartPoint whose successors are all Conditions fails, as
        /// does a StopPoint whose predecessors all are; with the list forms, an empty list fails
        /// too.
        /// </summary>
        private static bool CheckLawItem(DesignerItem current)
        {
            List<DesignerItem> outgoing = GetDesignerItemInOut(current, false);
            List<DesignerItem> incoming = GetDesignerItemInOut(current, true);
            if (current.TaskType == TaskTypeEnum.Condition)
            {
                if (incoming[0].TaskType == TaskTypeEnum.StartPoint)
                {
                    current.MsgError += "Condition không được liên kết trực tiếp với StartPoint.\n";
                    return false;
                }
                else if (outgoing[0].TaskType == TaskTypeEnum.StopPoint)
                {
                    current.MsgError += "Condition không được liên kết trực tiếp với StopPoint.\n";
                    return false;
                }
            }
            else if (current.TaskType == TaskTypeEnum.StartPoint)
            {
                if (is1Place(outgoing))
                {
                    current.MsgError += "StartPoint không được liên kết trực tiếp với Condition.\n";
                    return false;
                }

            }
            else if (current.TaskType == TaskTypeEnum.StopPoint)
            {
                if (is1Place(incoming))
                {
                    current.MsgError += "StopPoint không được liên kết trực tiếp với Condition.\n";
                    return false;
                }
            }

            else if (current.JoinCode == SplitJoinType.NONE && current.SplitCode == SplitJoinType.NONE)
            {
                //Nếu ngay phía trước hoặc phía sau mà khác Stop thì phải có hai connection
                if (!isStopPoint(current))
                {
                    // A plain task's first successor may not be a join task unless it is a
                    // StopPoint, and its first predecessor may not be a split task unless it is a
                    // StartPoint; these messages go on the neighbour, not on current.
                    if (outgoing[0].JoinCode != SplitJoinType.NONE && !isStopPoint(outgoing[0]))
                    {
                        outgoing[0].MsgError += "Task này phải là StopPoint hoặc JoinTask.\n";
                        return false;
                    }
                }
                if (!isStartPoint(current))
                {
                    if (incoming[0].SplitCode != SplitJoinType.NONE && !isStartPoint(incoming[0]))
                    {
                        incoming[0].MsgError += "Task này chỉ có thể là StartPoint hoặc SplitTask.\n";
                        return false;
                    }
                }
            }

            // Join tasks need two or more incoming connections, all from StartPoints or
            // Conditions; split tasks need two or more outgoing ones, all to StopPoints or
            // Conditions, and an AND split may lead to no StopPoint.
            if (!isStartPoint(current) && !isStopPoint(current))
            {
                if (current.JoinCode != SplitJoinType.NONE)
                {
                    if (!isStartPointOrPlace(incoming))
                    {
                        current.MsgError += "Các Task phía trước Task này phải là Condition hoặc có một StartPoint .\n";
                        return false;
                    }

                    if (GetConnectionInOut(current, true).Count < 2)
                    {
                        current.MsgError += "Task này phải có nhiều đầu vào.\n";
                        return false;
                    }
                }
                if (current.SplitCode != SplitJoinType.NONE)
                {
                    if (!isStopPointOrPlace(outgoing))
                    {
                        current.MsgError += "Các Task phía sau Task này phải là Condition hoặc có một StopPoint.\n";
                        return false;
                    }

                    if (GetConnectionInOut(current, false).Count < 2)
                    {
                        current.MsgError += "Task này phải có nhiều đầu ra.\n";
                        return false;
                    }

                    if (current.SplitCode == SplitJoinType.AND)
                    {
                        if (isStopPointInList(outgoing))
                        {
                            current.MsgError += "SplitTask này phải khác And.\n";
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private static bool CheckItem(DesignerItem item)
        {
            // The && short-circuits, so CheckLawItem, which indexes the first neighbours of
            // Conditions and plain tasks, runs only on items that passed the connection count
            // check.
            return CheckInOutItem(item) && CheckLawItem(item);
        }

        /// <summary>
        /// Clears FlagError and MsgError on every item and hides its alert button; through the
        /// NoCollection setter this also sets Status false on items that have an alert button and
        /// hides Condition tokens.
        /// </summary>
        private static void ClearAlert(DesignerCanvas canvas)
        {

            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem item = a as DesignerItem;
                    item.FlagError = false;
                    item.MsgError = "";
                    SetVisibilityBtnInDesignerItemNoCollection(item, Visibility.Hidden, btnDieuKhien.btnAlert);
                }
            }
        }
        /// <summary>
        /// Checks one item and, when it owns a sub canvas, that whole canvas too. The return value
        /// covers only the item's own rules; a faulty sub canvas is passed up through FlagError,
        /// which CheckCanvas tests next to the return value.
        /// </summary>
        private static bool CheckItemWithSubNet(DesignerItem item)
        {
            bool flag = true;
            if (!CheckItem(item))
            {
                lstErrorHs.Add(item);
                flag = false;
            }
            if (item.RefCanvas != null)
            {
                if (!CheckCanvas(item.RefCanvas))
                {
                    item.FlagError = true;
                    lstErrorHs.Add(item);
                }
            }
            return flag;
        }

        /// <summary>
        /// Checks every item on a canvas, recursing into sub canvases through CheckItemWithSubNet,
        /// and for a sub canvas compares the owner's TimeMax with the sum of TimeMax over its
        /// tasks, leaving out StartPoint, StopPoint and Conditions. Example: tasks with TimeMax 5,
        /// 4 and 3 sum to 12, so an owner with TimeMax 10 is flagged and gets the time message.
        /// </summary>
        private static bool CheckCanvas(DesignerCanvas canvas)
        {
            bool flag = true;
            int count = 0;
            foreach (UIElement a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem item = a as DesignerItem;
                    if (!(isStartPoint(item) || isStopPoint(item) || is1Place(item)))
                    {
                        count += item.TimeMax;
                    }
                    if (!CheckItemWithSubNet(item) || item.FlagError)
                    {
                        flag = false;
                    }
                }
            }
            if (!canvas.IsPrimary)
            {
                DesignerItem owner = canvas.OwnerDesignerItem;
                if (owner.TimeMax < count)
                {
                    lstErrorHs.Add(owner);
                    owner.MsgError += "- Có lỗi về phân chia Time trong Sub của Task này.";
                    flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Runs all checks from arrCanvas[0] as the root, since sub canvases are reached only
        /// through RefCanvas; alerts from any earlier pass are cleared first. Each faulty item gets
        /// its alert button shown, and the result is true only when nothing was found.
        /// </summary>
        internal static bool ShowError(List<DesignerCanvas> arrCanvas)
        {
            lstErrorHs.Clear();
            foreach (var a in arrCanvas)
            {
                ClearAlert(a);
            }
            TokenSupport.CheckCanvas(arrCanvas[0]);

            int count = lstErrorHs.Count;

            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    SetVisibilityBtnInDesignerItemNoCollection(lstErrorHs.ElementAt(i), Visibility.Visible, btnDieuKhien.btnAlert);
                    // Showing the alert through the NoCollection setter also shows a Condition's
                    // token, so the token is hidden again right after.
                    if (is1Place(lstErrorHs.ElementAt(i)))
                    {
                        SetVisibilityTokenInDesignerItemNoCollection(lstErrorHs.ElementAt(i), Visibility.Hidden, btnDieuKhien.Token);
                    }
                }
                return false;
            }
            else
                return true;
        }

        #endregion
        #region  Luu File
        /// <summary>
        /// lưu các designerItem thành dạng XElement
        /// </summary>
        /// <param name="designerItems"></param>
        /// <returns></returns>
        internal static XElement SerializeDesignerItems(IEnumerable<DesignerItem> designerItems)
        {
            // One DesignerItem element per item, holding its geometry, task data, time limits, ID,
            // z-index, grouping and its Content saved as a XAML string. A sub canvas is recorded
            // by its Name, or an empty string when there is none; enum values are written as their
            // names, which GetSplitJoinCode and GetTaskType read back.
            XElement serializedItems = new XElement("DesignerItems",
                from item in designerItems
                let content = XamlWriter.Save(item.Content)
                select
                    new XElement("DesignerItem",
                        new XElement("Left", Canvas.GetLeft(item)),
                        new XElement("Top", Canvas.GetTop(item)),
                        new XElement("Width", item.Width),
                        new XElement("Height", item.Height),
                        new XElement("TaskName", item.TaskName),
                        new XElement("ResourcePath", item.ResourcePath),
                        new XElement("SplitCode", item.SplitCode),
                        new XElement("JoinCode", item.JoinCode),
                        new XElement("Incoming", item.Incoming),
                        new XElement("Outgoing", item.Outgoing),
                        new XElement("TaskType", item.TaskType),
                        new XElement("RefCanvas", (item.RefCanvas != null) ? item.RefCanvas.Name : string.Empty),
                        new XElement("EncodeBase64", item.EncodeBase64),
                        new XElement("OriginFileType", item.OriginFileType),
                        new XElement("TimeMax", item.TimeMax),
                        new XElement("TimeMin", item.TimeMin),
                        new XElement("MsgError", item.MsgError),
                        new XElement("ID", item.ID),
                        new XElement("zIndex", Panel.GetZIndex(item)), new XElement("IsGroup", item.IsGroup),
                        new XElement("ParentID", item.ParentID), new XElement("Content", content)));
            return serializedItems;
        }

        /// <summary>
        /// lưu các connections thành dạng XElement
        /// </summary>
        /// <param name="connections"></param>
        /// <returns></returns>
        internal static XElement SerializeConnections(IEnumerable<Connection> connections)
        {
            // Connections are stored by the IDs of their end items and the Names of their
            // connectors, so each end can be found again only once items with those IDs exist.
            XElement serializedConnections = new XElement("Connections",
                from connection in connections
                select new XElement("Connection",
                    new XElement("SourceID", connection.Source.ParentDesignerItem.ID),
                    new XElement("SinkID", connection.Sink.ParentDesignerItem.ID),
                    new XElement("SourceConnectorName", connection.Source.Name),
                    new XElement("SinkConnectorName", connection.Sink.Name),
                    new XElement("SourceArrowSymbol", connection.SourceArrowSymbol),
                    new XElement("SinkArrowSymbol", connection.SinkArrowSymbol),
                    new XElement("zIndex", Panel.GetZIndex(connection))
                    ));
            return serializedConnections;
        }

        /// <summary>
        /// lưu các Canvases thành dạng XElement
        /// </summary>
        /// <param name="serializeCanvas"></param>
        /// <returns></returns>
        internal static XElement SerializeDesignerCanvases(IEnumerable<DesignerCanvas> serializeCanvas)
        {
            // Each canvas becomes a DesignerCanvas element with its Name, IsPrimary, the owner's
            // ID (empty for none) and its items and connections. The nested anonymous types only
            // carry the canvas along, so canvasConnections.canvas.canvas is the DesignerCanvas
            // itself. Passing an XElement to new XElement copies it, so the DesignerItems and
            // Connections elements appear directly, without extra nesting.
            XElement serializedCanvas = new XElement("DesignerCanvases",
            from c in serializeCanvas
            let storeCanvas = new { canvas = c, designerItems = c.Children.OfType<DesignerItem>() }
            let canvasConnections = new { canvas = storeCanvas, connections = storeCanvas.canvas.Children.OfType<Connection>() }
            select new XElement("DesignerCanvas", new XElement("Name", canvasConnections.canvas.canvas.Name),
                           new XElement("IsPrimary", canvasConnections.canvas.canvas.IsPrimary),
                           new XElement("OwnerDesignerItem", canvasConnections.canvas.canvas.OwnerDesignerItem != null ? canvasConnections.canvas.canvas.OwnerDesignerItem.ID.ToString() : string.Empty),
                           new XElement(TokenSupport.SerializeDesignerItems(canvasConnections.canvas.designerItems)),
                           new XElement(TokenSupport.SerializeConnections(canvasConnections.connections))));
            return serializedCanvas;
        }
        #endregion

        #region Load File

        #region Support

        /// <summary>
        /// Reads back a code written as its name; any other text gives SplitJoinType.OFF.
        /// </summary>
        internal static SplitJoinType GetSplitJoinCode(string value)
        {
            switch (value)
            {
                case "NONE":
                    return SplitJoinType.NONE;
                case "AND":
                    return SplitJoinType.AND;
                case "OR":
                    return SplitJoinType.OR;
                case "XOR":
                    return SplitJoinType.XOR;

            }
            return SplitJoinType.OFF;
        }

        /// <summary>
        /// An unknown type name gives TaskTypeEnum.NONE rather than an error.
        /// </summary>
        internal static TaskTypeEnum GetTaskType(string value)
        {
            switch (value)
            {
                case "AtomicTask":
                    return TaskTypeEnum.AtomicTask;

                case "CompositeTask":
                    return TaskTypeEnum.CompositeTask;

                case "Condition":
                    return TaskTypeEnum.Condition;

                case "MultiAtomicTask":
                    return TaskTypeEnum.MultiAtomicTask;

                case "MultiCompositeTask":
                    return TaskTypeEnum.MultiCompositeTask;

                case "StartPoint":
                    return TaskTypeEnum.StartPoint;

                case "StopPoint":
                    return TaskTypeEnum.StopPoint;
            }
            return TaskTypeEnum.NONE;

        }

        /// <summary>
        /// The types an item's content may hold: those of WPF's own assemblies, less the ones that
        /// call a method or load more markup (data providers, resource dictionaries, frames).
        /// </summary>
        internal static bool IsContentType(Type type)
        {
            // Compares the simple assembly name, so Button from PresentationFramework passes while
            // ObjectDataProvider, a DataSourceProvider, is refused; a null type gives false.
            string[] assemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };
            return type != null && assemblies.Contains(type.Assembly.GetName().Name)
                && !typeof(DataSourceProvider).IsAssignableFrom(type)
                && !typeof(ResourceDictionary).IsAssignableFrom(type)
                && !typeof(Frame).IsAssignableFrom(type);
        }

        /// <summary>
        /// Rebuilds one item from a DesignerItem element under the given id, not the stored one,
        /// and shifts its position by the offsets. Every child element read here must be present,
        /// since a missing one makes Element return null and Value throw. RefCanvas is matched by
        /// name against WorkFlowTabControl.ArrCanvas, so sub canvases must already be in that list
        /// when their owners' items are read.
        /// </summary>
        internal static DesignerItem DeserializeDesignerItem(XElement itemXML, Guid id,
                                    double OffsetX, double OffsetY)
        {
            DesignerItem item = new DesignerItem(id);
            // element item
            item.TaskName = itemXML.Element("TaskName").Value;
            item.ResourcePath = itemXML.Element("ResourcePath").Value;
            item.SplitCode = GetSplitJoinCode(itemXML.Element("SplitCode").Value);
            item.JoinCode = GetSplitJoinCode(itemXML.Element("JoinCode").Value);
            item.Incoming = int.Parse(itemXML.Element("Incoming").Value);
            item.Outgoing = int.Parse(itemXML.Element("Outgoing").Value);
            item.TaskType = GetTaskType(itemXML.Element("TaskType").Value);
            foreach (DesignerCanvas canvasRef in WorkFlowTabControl.ArrCanvas)
            {
                if (canvasRef.Name.Equals(itemXML.Element("RefCanvas").Value))
                {
                    item.RefCanvas = canvasRef;
                }
            }
            item.EncodeBase64 = itemXML.Element("EncodeBase64").Value;
            item.OriginFileType = itemXML.Element("OriginFileType").Value;
            item.TimeMax = int.Parse(itemXML.Element("TimeMax").Value);
            item.TimeMin = int.Parse(itemXML.Element("TimeMin").Value);
            item.MsgError = itemXML.Element("MsgError").Value;
            // Doubles are parsed with the invariant culture, the form LINQ to XML writes them in;
            // the integers and the Guid use their default parsing.
            item.Width = double.Parse(itemXML.Element("Width").Value, CultureInfo.InvariantCulture);
            item.Height = double.Parse(itemXML.Element("Height").Value, CultureInfo.InvariantCulture);

            item.ParentID = new Guid(itemXML.Element("ParentID").Value);
            item.IsGroup = bool.Parse(itemXML.Element("IsGroup").Value);
            Canvas.SetLeft(item, double.Parse(itemXML.Element("Left").Value, CultureInfo.InvariantCulture) + OffsetX);
            Canvas.SetTop(item, double.Parse(itemXML.Element("Top").Value, CultureInfo.InvariantCulture) + OffsetY);
            Panel.SetZIndex(item, int.Parse(itemXML.Element("zIndex").Value));

            // parse content
            string xamlString = itemXML.Element("Content").Value;
            // The content is read only when it holds WPF's own types and calls no factory method.
            using (System.Xaml.XamlXmlReader check = new System.Xaml.XamlXmlReader(XmlReader.Create(new StringReader(xamlString)), XamlReader.GetWpfSchemaContext()))
                while (check.Read())
                    if ((check.NodeType == System.Xaml.XamlNodeType.StartObject && !IsContentType(check.Type.UnderlyingType))
                        || (check.NodeType == System.Xaml.XamlNodeType.StartMember && check.Member == System.Xaml.XamlLanguage.FactoryMethod))
                        throw new XamlParseException("Nội dung của Item có kiểu không được phép: " + check.Type + check.Member);
            // Load runs only after the node scan just before it has read the whole document
            // without throwing: that scan throws XamlParseException at the first object whose type
            // IsContentType refuses and at any x:FactoryMethod member, and since XamlXmlReader
            // only reads nodes, a refused document builds no objects.
            StringReader stringReader = new StringReader(xamlString);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            object content = XamlReader.Load(xmlReader);
            item.Content = content;

            return item;
        }

        #endregion
        #endregion
        /// <summary>
        /// Copy các item được bôi đen
        /// </summary>
        internal static bool CopyCurrentSelection(DesignerCanvas canvas)
        {
            // Splits the selection into items and connections. Any StartPoint or StopPoint in it
            // cancels the copy with a warning and a false result.
            List<DesignerItem> lstDi = (from a in canvas.SelectionService.CurrentSelection where a is DesignerItem select (DesignerItem)a).ToList();
            List<Connection> lstCon = (from a in canvas.SelectionService.CurrentSelection where a is Connection select (Connection)a).ToList();

            foreach (DesignerItem item in lstDi)
            {
                if (item.TaskType.Equals(TaskTypeEnum.StartPoint) || item.TaskType.Equals(TaskTypeEnum.StopPoint))
                {
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("Item này không thể Copy", "Cảnh Báo!", MessageBoxButton.OK);
                    return false;
                }
            }

            //remove in item
            List<int> rem = new List<int>();
            // A connection is kept only when both its end items are selected. The indices are
            // gathered first and removed from the highest down, so each RemoveAt leaves the
            // indices still to come valid: with rem holding 1 and 3, index 3 goes before index 1.
            foreach (Connection cn in lstCon)
            {
                if (!ExistDesignerItemInLst(lstDi, cn.Source.ParentDesignerItem) || !ExistDesignerItemInLst(lstDi, cn.Sink.ParentDesignerItem))
                {
                    rem.Add(lstCon.IndexOf(cn));
                }
            }
            for (int i = rem.Count - 1; i >= 0; i--)
            {
                lstCon.RemoveAt(rem[i]);
            }

            //start copy: the items stay on the canvas, only their XML goes to the clipboard.
            XElement mergeNode = new XElement("COPY");
            mergeNode.Add(SerializeDesignerItems(lstDi));
            mergeNode.Add(SerializeConnections(lstCon));
            // The clipboard receives one COPY element holding the DesignerItems and Connections
            // elements, stored as a string under the Xaml data format.
            Clipboard.Clear();
            Clipboard.SetData(DataFormats.Xaml, mergeNode.ToString());
            return true;
        }

        /// <summary>
        /// Compares IDs rather than references.
        /// </summary>
        private static bool ExistDesignerItemInLst(IEnumerable<DesignerItem> lstItems, DesignerItem item)
        {
            foreach (DesignerItem di in lstItems)
            {
                if (di.ID.Equals(item.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes one new empty DesignerCanvas for each canvas visited and stores it in
        /// hashSetCanvas, then recurses depth first into the sub canvas of every item that has one.
        /// </summary>
        private static void CopyDesignerCanvas(DesignerCanvas canvas, DesignerItem item)
        {
            DesignerCanvas newCanvasTmp = new DesignerCanvas();
            hashSetCanvas.Add(newCanvasTmp);
            foreach (var a in canvas.Children)
            {
                if (a is DesignerItem)
                {
                    DesignerItem di = a as DesignerItem;
                    if (di.RefCanvas != null)
                    {
                        CopyDesignerCanvas(di.RefCanvas, di);
                    }
                }
            }

        }

        private static void CopyDesignerCanvas(DesignerCanvas canvasOrig, ref DesignerCanvas canvasDes)
        {

        }


        /// <summary>
        /// Same as SetVisibilityBtnInDesignerItem, except that closing a started task calls
        /// StopTimeClearColor, so its countdown is stopped and its colour cleared.
        /// </summary>
        internal static void SetVisibilityBtnInDesignerItemClearColor(DesignerItem item,
Visibility visib,
btnDieuKhien btn)
        {
            bool flag = false;
            DesignerCanvas canvas = item.Parent as DesignerCanvas;
            foreach (var a in (item.Content as Canvas).Children)
            {
                if (a is Button)
                {
                    if ((a as Button).Name.Contains(btn.ToString()))
                    {

                        (a as Button).Visibility = visib;
                        if (visib == Visibility.Visible)
                        {
                            flag = true;
                        }
                        if (btn == btnDieuKhien.btnSubNet)
                        {
                            item.FlagBtnSub = flag;
                        }
                        else if (btn == btnDieuKhien.btnStart)
                        {
                            item.Status = flag;
                            if (flag)
                            {
                                canvas.HsCollection.Add(item);
                                if (item.RefCanvas != null && item.RefCanvas.FlagRan)
                                {
                                    item.RefCanvas.FlagRan = false;
                                    item.StartTimeNoColor();
                                }
                                else
                                {
                                    item.TimeMaxCount = item.TimeMax;
                                    item.StartTime();
                                }
                                item.CustomTimerEvent -= item_CustomTimerEvent;
                                item.CustomTimerEvent += new EventHandler<CustomTimerEventArgs>(item_CustomTimerEvent);

                            }
                            else
                            {
                                canvas.HsCollection.Remove(item);
                                if (btn == btnDieuKhien.btnStart && item.Timer != null)
                                {
                                    item.StopTimeClearColor();
                                }
                            }
                        }
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// SetActive using the colour-clearing button setter; Conditions still go through the
        /// ordinary token setter.
        /// </summary>
        internal static void SetActiveClearColor(DesignerItem item, bool active)
        {
            if (active)
            {
                if (is1Place(item))
                {
                    TokenSupport.SetVisibilityTokenInDesignerItem(item, Visibility.Visible, btnDieuKhien.Token);
                }
                else
                {
                    TokenSupport.SetVisibilityBtnInDesignerItemClearColor(item, Visibility.Visible, btnDieuKhien.btnStart);
                    if (item.RefCanvas != null)
                    {
                        TokenSupport.SetVisibilityBtnInDesignerItemClearColor(item, Visibility.Visible, btnDieuKhien.btnSubNet);
                    }
                }
            }
            else
            {
                if (is1Place(item))
                {
                    TokenSupport.SetVisibilityTokenInDesignerItem(item, Visibility.Hidden, btnDieuKhien.Token);
                }
                else
                {
                    TokenSupport.SetVisibilityBtnInDesignerItemClearColor(item, Visibility.Hidden, btnDieuKhien.btnStart);
                    TokenSupport.SetVisibilityBtnInDesignerItemClearColor(item, Visibility.Hidden, btnDieuKhien.btnSubNet);
                }
            }
        }


        internal static void SetActiveClearColor(List<DesignerItem> items, bool active)
        {
            foreach (DesignerItem item in items)
            {
                TokenSupport.SetActiveClearColor(item, active);
            }
        }

        /// <summary>
        /// inComing picks the side; items are changed with colour clearing, connections with the
        /// ordinary SetActive.
        /// </summary>
        internal static void SetActiveClearColor(DesignerItem current, bool state, bool inComing, bool DesignerItemOrConnection)
        {
            if (DesignerItemOrConnection)
            {
                SetActiveClearColor(GetDesignerItemInOut(current, inComing), state);
            }
            else
            {
                List<Connection> item = GetConnectionInOut(current, inComing);
                TokenSupport.SetActive(item, state);
            }
        }

        /// <summary>
        /// Maps each connection from GetConnectionInOut to the item at its far end: the Source's
        /// item for incoming, the Sink's for outgoing. Order follows the connectors and then their
        /// connection lists, and callers that read index 0 need at least one connection on that
        /// side.
        /// </summary>
        public static List<DesignerItem> GetDesignerItemInOut(DesignerItem item, bool inComing)
        {
            List<DesignerItem> lst = new List<DesignerItem>();
            List<Connection> lstCons = GetConnectionInOut(item, inComing);

            foreach (Connection con in lstCons)
            {
                if (inComing)
                {
                    lst.Add(con.Source.ParentDesignerItem);
                }
                else
                {
                    lst.Add(con.Sink.ParentDesignerItem);
                }
            }
            return lst;
        }
        /// <summary>
        /// Looks at every connection on every connector of the item; a connection counts as
        /// incoming when its Sink is that connector and as outgoing otherwise, so connector
        /// orientation plays no part here.
        /// </summary>
        public static List<Connection> GetConnectionInOut(DesignerItem item, bool inComing)
        {
            List<Connection> lstCons = new List<Connection>();
            List<Connector> lst = item.GetConnectors();

            foreach (Connector con in lst)
            {
                foreach (Connection a in con.Connections)
                {
                    if (inComing)
                    {
                        if (a.Sink == con)
                        {
                            lstCons.Add(a);
                        }
                    }
                    else
                    {
                        if (a.Sink != con)
                        {
                            lstCons.Add(a);
                        }
                    }
                }
            }
            return lstCons;
        }
    }
}
