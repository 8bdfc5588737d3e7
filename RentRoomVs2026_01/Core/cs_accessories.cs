/*
 * Shared static helpers for the WinForms screens: message boxes, translation of database error
 * text into Thai user messages, numeric text checks, cross-thread control updates, clearing of
 * controls by name prefix, and a version label. The Invoke and Thred helpers check InvokeRequired.
 * When it is true, they marshal the change to the control's UI thread with a synchronous Invoke;
 * otherwise they apply it directly. The clearing routines go through those helpers, so worker
 * threads can call them, and ShowError passes every message through TranslateErrorMessage. Several
 * helpers swallow their own exceptions and return a default or show a dialog instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Deployment.Application;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;

namespace RentRoomVs2026_01.Core
{
    public class cs_accessories
    {
        //----------------------------------
        private delegate void delegate_text(object sender, object value);
        /// <summary>
        /// Signature ListBox_Invoke uses to marshal invoke_listbox; delegate_text above serves the
        /// helpers that set Text.
        /// </summary>
        private delegate void delege_invoke(object sender, object data);

        /// <summary>
        /// Root folder for local files. The Report and Config paths below are built from it once,
        /// when the type initialises, so assigning PathFolder later does not change them.
        /// </summary>
        public static string PathFolder = @"C:\RENTROOM\";
        public static string PathFolder_Report = PathFolder + @"\Report";
        public static string PathFolder_Config = PathFolder + @"\Config";
        //--------------------------------
        //---------------------------------
        public static void ShowError(string Err, string Capp)
        {
            // The dialog shows the translated Thai text, not the raw message. If showing the
            // dialog itself fails, that failure's own message is shown without translation.
            try
            {
                MessageBox.Show(TranslateErrorMessage(Err), Capp, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ErrU)
            {
                MessageBox.Show(ErrU.Message, "ShowError");
            }
        }

        /// <summary>
        /// Turns raw database and connection error text into Thai user messages. Known English
        /// prefixes are checked first, then known SQL Server phrases anywhere in the text. The
        /// first match wins, and unrecognised text is returned trimmed but otherwise unchanged.
        /// </summary>
        public static string TranslateErrorMessage(string errorMessage)
        {
            // Null, empty or whitespace input yields a generic Thai message saying the error could
            // not be identified.
            if (string.IsNullOrWhiteSpace(errorMessage))
                return "เกิดข้อผิดพลาดที่ระบบไม่สามารถระบุรายละเอียดได้";

            string message = errorMessage.Trim();

            const string databaseErrorPrefix = "Database Error:";
            const string sqlServerErrorPrefix = "SQL Server Error:";

            // Wrapper prefixes are stripped and the rest is translated recursively, so wrappers
            // stack. For example, "Database Error: Error: Timeout expired." becomes the Thai
            // database lead-in followed by the Thai timeout message.
            if (message.StartsWith(databaseErrorPrefix, StringComparison.OrdinalIgnoreCase))
            {
                string innerMessage = message.Substring(databaseErrorPrefix.Length).Trim();
                return "เกิดข้อผิดพลาดกับฐานข้อมูล: " + TranslateErrorMessage(innerMessage);
            }

            if (message.StartsWith(sqlServerErrorPrefix, StringComparison.OrdinalIgnoreCase))
            {
                string innerMessage = message.Substring(sqlServerErrorPrefix.Length).Trim();
                return "เกิดข้อผิดพลาดกับ SQL Server: " + TranslateErrorMessage(innerMessage);
            }

            if (message.StartsWith("Configuration Error", StringComparison.OrdinalIgnoreCase))
                return "ตั้งค่าการเชื่อมต่อฐานข้อมูลไม่ถูกต้อง กรุณาตรวจสอบไฟล์ตั้งค่าระบบ";

            if (message.StartsWith("Error creating database connection", StringComparison.OrdinalIgnoreCase))
                return "ไม่สามารถสร้างการเชื่อมต่อฐานข้อมูลได้ กรุณาตรวจสอบการตั้งค่าระบบ";

            // A bare Error: prefix adds no Thai lead-in; only the text after it is translated.
            if (message.StartsWith("Error:", StringComparison.OrdinalIgnoreCase))
                return TranslateErrorMessage(message.Substring("Error:".Length).Trim());

            // Checked before the UNIQUE KEY test, so a message containing both a unique-key phrase
            // and the duplicate-key phrase is handled here and gets the key-value variant.
            if (message.IndexOf("Violation of PRIMARY KEY constraint", StringComparison.OrdinalIgnoreCase) >= 0 ||
                message.IndexOf("Cannot insert duplicate key in object", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The lazy group stops at the first closing parenthesis. For example, "The
                // duplicate key value is (R101)." appends R101 to the Thai duplicate message.
                var match = Regex.Match(message, @"duplicate key value is \((.*?)\)", RegexOptions.IgnoreCase);
                if (match.Success)
                    return "ไม่สามารถบันทึกข้อมูลซ้ำได้ เนื่องจากรหัสนี้มีอยู่แล้วในระบบ: " + match.Groups[1].Value;

                return "ไม่สามารถบันทึกข้อมูลซ้ำได้ เนื่องจากรหัสหลักนี้มีอยู่แล้วในระบบ";
            }

            if (message.IndexOf("Violation of UNIQUE KEY constraint", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่สามารถบันทึกข้อมูลซ้ำได้ เนื่องจากข้อมูลนี้มีอยู่แล้วในระบบ";

            // Delete and update conflicts with a referencing row share one message: the data
            // cannot be removed or changed because other records refer to it.
            if (message.IndexOf("The DELETE statement conflicted with the REFERENCE constraint", StringComparison.OrdinalIgnoreCase) >= 0 ||
                message.IndexOf("The UPDATE statement conflicted with the REFERENCE constraint", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่สามารถลบหรือแก้ไขข้อมูลนี้ได้ เนื่องจากมีข้อมูลอื่นอ้างอิงอยู่";

            if (message.IndexOf("Cannot insert the value NULL into column", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Captures the quoted column name, so column 'RoomNo' appends RoomNo. Without
                // quotes, the generic incomplete-input message is used.
                var match = Regex.Match(message, @"Cannot insert the value NULL into column '([^']+)'", RegexOptions.IgnoreCase);
                if (match.Success)
                    return "ไม่สามารถบันทึกข้อมูลได้ เนื่องจากยังไม่ได้กรอกข้อมูลที่จำเป็น: " + match.Groups[1].Value;

                return "ไม่สามารถบันทึกข้อมูลได้ เนื่องจากกรอกข้อมูลไม่ครบ";
            }

            if (message.IndexOf("String or binary data would be truncated", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่สามารถบันทึกข้อมูลได้ เนื่องจากข้อมูลยาวเกินกว่าที่ระบบกำหนด";

            // The remaining phrase checks run in this order. For example, "SQL Server Error: Login
            // failed for user 'x'." ends up as the Thai SQL Server lead-in plus the Thai
            // bad-credentials message.
            if (message.IndexOf("Timeout expired", StringComparison.OrdinalIgnoreCase) >= 0)
                return "การทำงานใช้เวลานานเกินกำหนด กรุณาลองใหม่อีกครั้ง";

            if (message.IndexOf("Login failed for user", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่สามารถเชื่อมต่อฐานข้อมูลได้ เนื่องจากชื่อผู้ใช้หรือรหัสผ่านไม่ถูกต้อง";

            if (message.IndexOf("A network-related or instance-specific error", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่สามารถเชื่อมต่อ SQL Server ได้ กรุณาตรวจสอบชื่อเครื่อง เซิร์ฟเวอร์ และการเปิดใช้งานบริการฐานข้อมูล";

            if (message.IndexOf("Invalid object name", StringComparison.OrdinalIgnoreCase) >= 0)
                return "ไม่พบตารางหรือข้อมูลที่ระบบต้องใช้ในฐานข้อมูล กรุณาตรวจสอบโครงสร้างฐานข้อมูล";

            if (message.IndexOf("Conversion failed", StringComparison.OrdinalIgnoreCase) >= 0)
                return "รูปแบบข้อมูลไม่ถูกต้อง กรุณาตรวจสอบค่าที่กรอกอีกครั้ง";

            // Unrecognised text passes through in its original language, so no detail is lost.
            return message;
        }

        /// <summary>
        /// Unlike ShowError, the text is shown exactly as given, with no translation; ShowOK below
        /// works the same way with the information icon.
        /// </summary>
        public static void ShowWarning(string Err, string Capp)
        {
            try
            {
                MessageBox.Show(Err, Capp, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ErrU)
            {
                MessageBox.Show(ErrU.Message, "ShowError");
            }
        }
        public static void ShowOK(string Err, string Capp)
        {
            try
            {
                MessageBox.Show(Err, Capp, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ErrU)
            {
                MessageBox.Show(ErrU.Message, "ShowError");
            }
        }
        //-------------------------------
        //-------------------------------
        public static bool CheckTextDouble(string sValue)
        {
            bool _BCHK = false;
            try
            {
                if (sValue == null) sValue = "";
                double qtt = Convert.ToDouble(sValue);
                _BCHK = true;
            }
            catch (Exception)
            {
                _BCHK = false;
            }
            return _BCHK;
        }
        //--------------------------------------
        public static double CheckDoubleIsInfinity(double dValue)
        {
            double Irun = 0;
            try
            {
                // Positive or negative infinity and NaN all become 0; for example, 1.0 / 0 gives
                // Infinity and is returned as 0. Finite values pass through unchanged.
                if (double.IsInfinity(dValue))
                {
                    Irun = 0; //infinity
                }
                else if (double.IsNaN(dValue))
                {
                    Irun = 0; //not a number value
                }
                else
                {
                    Irun = dValue; //normal
                }
            }
            catch (Exception)
            {
                Irun = 0;
            }
            return Irun;
        }
        //--------------------------------------

        public static bool CheckTextNull_OR_Zero(string sValue)
        {
            bool _BCHK = false;
            try
            {
                if (sValue == null) sValue = "";
                double qtt = Convert.ToDouble(sValue);
                // True only for text that parses to a strictly positive number. "2.5" gives true,
                // while "0", "-3", empty, null or non-numeric text give false.
                if (qtt <= 0)
                {
                    _BCHK = false;
                }
                else
                {
                    _BCHK = true;
                }
            }
            catch (Exception)
            {
                _BCHK = false;
            }
            return _BCHK;
        }
        //--------------------------------------
        private static void show_invoke_text(object sender, object value)
        {
            (sender as Control).Text = value.ToString();
        }
        /// <summary>
        /// Invoke blocks the worker thread until the UI thread has set the text. dataNa must not be
        /// null, because show_invoke_text calls ToString on it.
        /// </summary>
        public static void ChangeDataLabel_Invoke(string dataNa, Label lvl_)
        {
            if (lvl_.InvokeRequired)
            {
                lvl_.Invoke(new delegate_text(show_invoke_text), new object[] { lvl_, dataNa });
            }
            else
            {
                show_invoke_text(lvl_, dataNa);
            }
        }
        public static void ChangeDataTextbox_Invoke(string dataNa, TextBox lvl_)
        {
            if (lvl_.InvokeRequired)
            {
                lvl_.Invoke(new delegate_text(show_invoke_text), new object[] { lvl_, dataNa });
            }
            else
            {
                show_invoke_text(lvl_, dataNa);
            }
        }
        public static void ChangeDataCombobox_Invoke(string dataNa, ComboBox lvl_)
        {
            if (lvl_.InvokeRequired)
            {
                lvl_.Invoke(new delegate_text(show_invoke_text), new object[] { lvl_, dataNa });
            }
            else
            {
                show_invoke_text(lvl_, dataNa);
            }
        }
        //------ DateTimePicker
        public static void ChangeDataDateTimePicker_Invoke(string dataNa, DateTimePicker lvl_)
        {
            if (lvl_.InvokeRequired)
            {
                lvl_.Invoke(new delegate_text(show_invoke_text), new object[] { lvl_, dataNa });
            }
            else
            {
                show_invoke_text(lvl_, dataNa);
            }
        }
        //----------------------------
        //---------------------------
        public static void RadioThred_check(RadioButton rdo_, bool Bselect)
        {
            // Same InvokeRequired pattern as the Text helpers, but an anonymous MethodInvoker
            // captures the control and the flag, so no extra delegate type is needed.
            if (rdo_.InvokeRequired)
            {
                rdo_.Invoke(new MethodInvoker(delegate {
                    rdo_.Checked = Bselect;
                }));
            }
            else
            {
                rdo_.Checked = Bselect;
            }
        }
         public static void ChboxThred_check(CheckBox rdo_, bool Bselect)
        {
            if (rdo_.InvokeRequired)
            {
                rdo_.Invoke(new MethodInvoker(delegate {
                    rdo_.Checked = Bselect;
                }));
            }
            else
            {
                rdo_.Checked = Bselect;
            }
        }
        public static void ButtonThred_Enable(Button btt, bool Bselect)
        {
            if (btt.InvokeRequired)
            {
                btt.Invoke(new MethodInvoker(delegate {
                    btt.Enabled = Bselect;
                }));
            }
            else
            {
                btt.Enabled = Bselect;
            }
        }
        
        /// <summary>
        /// Delegate targets with a (sender, data) shape for colour changes. data must be a boxed
        /// Color and sender the matching control type; otherwise the cast or the property access
        /// throws.
        /// </summary>
        public static void switch_color_label(object sender, object data)
        {
            (sender as Label).ForeColor = (Color)data;
        }
        public static void switch_color_button(object sender, object data)
        {
            (sender as Button).BackColor = (Color)data;
        }
        //------------------------
        public static void DatagridDataSourceThred(DataGridView dgv, DataTable dtt)
        {
            // The DataSource is assigned on the grid's own thread when called from a worker,
            // following the same pattern as the other helpers.
            if (dgv.InvokeRequired)
            {
                dgv.Invoke(new MethodInvoker(delegate
                    {
                        dgv.DataSource = dtt;
                    }));
            }
            else
            {
                dgv.DataSource = dtt;
            }
        }
        //----------------------------------
        public static object GetInvokeValue(Control c)
        {
           
            // o is captured by the anonymous delegate. Because Invoke waits for the delegate to
            // run, o already holds the control's Text when it is returned.
            object o = null;
            if (c.InvokeRequired)
            {
                c.Invoke(new MethodInvoker(delegate { o = c.Text; }));
            }
            else
                o = c.Text;
            return o;
        }
        //-------------------------------
        public static void ListBox_Invoke(string dataNa, ListBox lllb)
        {
            if (lllb.InvokeRequired)
            {
                lllb.Invoke(new delege_invoke(invoke_listbox), new object[] { lllb, dataNa });
            }
            else
            {
                invoke_listbox(lllb, dataNa);
            }
        }
        private static void invoke_listbox(object sender, object data)
        {
            // Appends the item and selects it, so the newest entry is highlighted. If adding or
            // selecting throws, the list is cleared and starts again with only this item.
            ListBox lbb = (sender as ListBox);
            try
            {
                lbb.Items.Add(data);
                lbb.SelectedIndex = lbb.Items.Count - 1;
            }
            catch (Exception)
            {
                lbb.Items.Clear();
                lbb.Items.Add(data);
                lbb.SelectedIndex = lbb.Items.Count - 1;
            }
        }
        //----------------------------------
        //----------------------------------
        // arg = Panel object
        public static void ClearTextbox_in_Panel(Panel pnn)
        {
            try
            {
                // Only the container's direct children are visited; controls inside nested panels
                // or group boxes are not reset.
                foreach (Control c in pnn.Controls)
                {
                    if (c is TextBox)
                    {
                        TextBox txx = (TextBox)c;
                        // The first three letters of the name, upper-cased, decide the reset
                        // value. PadRight(3) stops names shorter than three characters from
                        // throwing in Substring. txiRent becomes "0", txdPrice becomes "0.00", TXC
                        // names are left alone, and any other TextBox is emptied.
                        if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXI")//integer
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("0", txx);
                        }
                        else if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXD")//double
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("0.00", txx);
                        }
                        else if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXC")//can not clear
                        {
                        }
                        else
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("", txx);
                        }
                    }
                    //-------- Label
                    else if (c is Label)
                    {
                        Label lbb = (Label)c;
                        // The label prefixes are tested one by one rather than as an else-if
                        // chain. A name has a single prefix, so at most one matches, and labels
                        // with other prefixes keep their text.
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBL")//normal
                        {
                            cs_accessories.ChangeDataLabel_Invoke("", lbb);
                        }
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBI")//integer
                        {
                            cs_accessories.ChangeDataLabel_Invoke("0", lbb);
                        }
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBD")//double
                        {
                            cs_accessories.ChangeDataLabel_Invoke("0.00", lbb);
                        }
                    }
                    //----------- comboBox
                    else if (c is ComboBox)
                    {
                        ComboBox cbb = (ComboBox)c;
                        // Every ComboBox except those prefixed CBC has its Text cleared; its item
                        // list is not touched.
                        if (!(cbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "CBC"))
                        {
                            cs_accessories.ChangeDataCombobox_Invoke("", cbb);
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                // The first exception ends the loop, so controls after the failing one stay as
                // they were, and the message is shown as an error dialog.
                cs_accessories.ShowError(Err.Message, "ClearTextbox_in_From");
            }
        }

        //--- using in case parameter is Form class
        public static void ClearTextbox_in_Form(Form pnn)
        {
            // Same prefix rules as ClearTextbox_in_Panel, applied to the form's direct children.
            // In addition, CheckBoxes whose names start with CHB are unticked.
            try
            {
                foreach (Control c in pnn.Controls)
                {
                    if (c is TextBox)
                    {
                        TextBox txx = (TextBox)c;
                        if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXI")//integer
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("0", txx);
                        }
                        else if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXD")//double
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("0.00", txx);
                        }
                        else if (txx.Name.PadRight(3).Substring(0, 3).ToUpper() == "TXC")//can not clear
                        {
                        }
                        else
                        {
                            cs_accessories.ChangeDataTextbox_Invoke("", txx);
                        }
                    }
                    //-------- Label
                    else if (c is Label)
                    {
                        Label lbb = (Label)c;
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBL")//normal
                        {
                            cs_accessories.ChangeDataLabel_Invoke("", lbb);
                        }
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBI")//integer
                        {
                            cs_accessories.ChangeDataLabel_Invoke("0", lbb);
                        }
                        if (lbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "LBD")//double
                        {
                            cs_accessories.ChangeDataLabel_Invoke("0.00", lbb);
                        }
                    }
                    //----------- comboBox
                    else if (c is ComboBox)
                    {
                        ComboBox cbb = (ComboBox)c;
                        if (!(cbb.Name.PadRight(3).Substring(0, 3).ToUpper() == "CBC"))
                        {
                            cs_accessories.ChangeDataCombobox_Invoke("", cbb);
                        }
                    }
                    //----------- CheckBox
                    else if (c is CheckBox)
                    {
                        CheckBox chb = (CheckBox)c;
                        if (chb.Name.PadRight(3).Substring(0, 3).ToUpper() == "CHB")
                        {
                            ChboxThred_check(chb, false);
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                cs_accessories.ShowError(Err.Message, "ClearTextbox_in_From");
            }
        }
        //---------------------------------
        //---------------------------------
        public static void ShowSave_OK(string sCap)
        {
            // Fixed Thai success text. sCap follows an operation word in the caption, so
            // ShowSave_OK("Room") shows the caption SAVE Room.
            MessageBox.Show("บันทึกข้อมูลเรียบร้อย...", "SAVE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public static void ShowUpdate_OK(string sCap)
        {
            MessageBox.Show("แก้ไขข้อมูลเรียบร้อย...", "UPDATE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public static void ShowDelete_OK(string sCap)
        {
            MessageBox.Show("ลบข้อมูลเรียบร้อย...", "DELETE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        //----------------
        public static void ShowSave_Error(string sCap)
        {
            // The failure variants use the Hand icon and fixed Thai text, with no detail from the
            // underlying error.
            MessageBox.Show("ผิดพลาดในการบันทึกข้อมูล !!!", "SAVE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static void ShowUpdate_Error(string sCap)
        {
            MessageBox.Show("ผิดพลาดในการแก้ไขข้อมูล !!!", "UPDATE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static void ShowDelete_Error(string sCap)
        {
            MessageBox.Show("ผิดพลาดในการลบข้อมูล !!!", "DELETE " + sCap, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        //--------------------------------------
        public static string SubTextLocal(string sForSub)
        {
            string sSub = "";
            try
            {
                // Returns the trimmed text between the first and second '='. "Server = HOST" gives
                // HOST, while "a=b=c" gives only b. Input without '=', or null input, throws; the
                // error is shown and an empty string is returned.
                sSub = sForSub.Split('=')[1].Trim();
            }
            catch (Exception ER)
            {
                cs_accessories.ShowError(ER.Message, "SubTextLocal");
            }
           
            return sSub;
        }
        //----------------------------------------
        public static void Numric_Keypress(KeyPressEventArgs e)
        {
            // Lets digits, control keys such as Backspace, and '.' through. Any other key,
            // including '-' and ',', is swallowed by setting Handled. The number and position of
            // dots are not restricted.
            if (!Char.IsDigit(e.KeyChar) &&
                 !Char.IsControl(e.KeyChar) &&
                (e.KeyChar != '.'))
            {
                e.Handled = true;
            }
        }
        //-------------------------------
        public static string GetVersionProgram()
        {
            string vProgram = "";
            try
            {
                // A ClickOnce network deployment reports its version in four parts, for example
                // ONLINE : v1.0.0.12. Otherwise, the time the executing assembly file was last
                // written is shown as the build time.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    vProgram = "ONLINE : " + string.Format("v{0}", ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString(4));
                }
                else
                {
                    Assembly assemb = Assembly.GetExecutingAssembly();
                    string assepath = assemb.Location;

                    DateTime createTime = new FileInfo(assepath).LastWriteTime;

                    vProgram = "Build : " + createTime.ToString("dd/MM/yyyy HH:mm:ss");

                }
            }
            catch (Exception Err)
            {
                // If anything fails, the error is shown and the empty initial value is returned.
                cs_accessories.ShowError(Err.Message, "GetVersionProgram");
            }
            return vProgram;
        }
    }
}
