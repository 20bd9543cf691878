// Stands in for the user at Excel's window (and the workbook's VBA through COMAddIns): one command a line, run on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AddinExpress.MSO;
using ExcelStandIn;
using LocalServers;

namespace ExcelHost
{
    public class Commands
    {
        private static readonly Regex Address = new Regex(@"^\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?$");

        private readonly ApplicationClass excel;
        private readonly ADXAddinModule module;
        private readonly LocalServer server;

        public Commands(ApplicationClass excel, ADXAddinModule module, LocalServer server)
        {
            this.excel = excel;
            this.module = module;
            this.server = server;
        }

        public void Execute(string line)
        {
            string text = line.Trim();
            if (text.Length == 0 || text.StartsWith("#"))
                return;
            Console.WriteLine("> " + text);
            int space = text.IndexOf(' ');
            string verb = (space < 0 ? text : text.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : text.Substring(space + 1).Trim();
            Run(() => Dispatch(verb, rest));
        }

        /// <summary>Runs one step; an exception is reported (short on stdout, in full on stderr) and the host goes on.</summary>
        public void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message);
                Console.Error.WriteLine(inner);
            }
        }

        private void Dispatch(string verb, string rest)
        {
            string sheet, address;
            switch (verb)
            {
                case "open":
                    WorkbookClass book = excel.OpenWorkbook(System.IO.Path.GetFullPath(Unquote(rest)));
                    Console.WriteLine("opened " + book.Name);
                    break;
                case "activate":
                    string name = Unquote(rest);
                    if (excel.OpenWorkbooks.Any(wb => string.Equals(wb.Name, name, StringComparison.OrdinalIgnoreCase)))
                        excel.ActivateWorkbookByName(name);
                    else
                        excel.ActivateSheet(name);
                    break;
                case "select":
                    SplitReference(rest, out sheet, out address);
                    excel.SelectRange(sheet, address);
                    break;
                case "set":
                    int end = rest.IndexOf(' ', Math.Max(rest.IndexOf('!'), 0));
                    SplitReference(end < 0 ? rest : rest.Substring(0, end), out sheet, out address);
                    excel.SetCell(sheet, address, end < 0 ? "" : rest.Substring(end + 1));
                    break;
                case "follow":
                    SplitReference(rest, out sheet, out address);
                    excel.ClickHyperlink(sheet, address);
                    break;
                case "show":
                    Show(rest);
                    break;
                case "click":
                    Click(Unquote(rest));
                    break;
                case "choose":
                    List<string> chosen = Tokens(rest);
                    Choose(chosen[0], chosen[1]);
                    break;
                case "call":
                    Call(Tokens(rest));
                    break;
                case "ribbon":
                    foreach (ADXRibbonTab tab in module.RibbonControls.OfType<ADXRibbonTab>())
                        Describe(tab, 0);
                    break;
                case "dialogs":
                    ListDialogs();
                    break;
                case "dialog":
                    Dialog(Tokens(rest));
                    break;
                case "save":
                    excel.SaveActive();
                    break;
                case "close":
                    excel.CloseActive();
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Console.WriteLine("unknown command '" + verb + "' (open, activate, select, set, follow, show, click, choose, call, ribbon, dialogs, dialog, save, close, quit)");
                    break;
            }
        }

        #region Workbook

        /// <summary>Sheet!Address, the sheet name bare (spaces allowed) or in single quotes.</summary>
        private static void SplitReference(string reference, out string sheet, out string address)
        {
            int bang = reference.LastIndexOf('!');
            if (bang < 0)
                throw new ArgumentException("expected <sheet>!<range>, got '" + reference + "'");
            sheet = Unquote(reference.Substring(0, bang).Trim());
            address = reference.Substring(bang + 1).Trim();
        }

        private void Show(string rest)
        {
            string sheet, address = null;
            if (rest.Contains("!"))
                SplitReference(rest, out sheet, out address);
            else
            {
                List<string> tokens = Tokens(rest);
                if (tokens.Count > 1 && Address.IsMatch(tokens[tokens.Count - 1]))
                {
                    address = tokens[tokens.Count - 1];
                    tokens.RemoveAt(tokens.Count - 1);
                }
                sheet = string.Join(" ", tokens);
            }
            Console.Write(excel.DescribeSheet(sheet, address));
        }

        private void Quit()
        {
            Run(() => excel.Quit());
            Console.WriteLine("disconnecting " + module.GetType().FullName);
            Run(() => module.Disconnect());
            server.Dispose();
            Console.Out.Flush();
            Environment.Exit(0);
        }

        #endregion

        #region Ribbon and module

        private void Click(string id)
        {
            ADXRibbonCustomControl control = Available(id);
            if (control == null)
                return;
            ADXRibbonButton button = control as ADXRibbonButton;
            if (button == null)
                throw new ArgumentException("'" + id + "' is a " + control.GetType().Name + ", not a button");
            button.Click();
        }

        private void Choose(string id, string itemId)
        {
            ADXRibbonCustomControl control = Available(id);
            if (control == null)
                return;
            ADXRibbonDropDown dropDown = control as ADXRibbonDropDown;
            if (dropDown == null)
                throw new ArgumentException("'" + id + "' is a " + control.GetType().Name + ", not a drop-down");
            dropDown.Select(itemId);
        }

        /// <summary>The control, when the user can reach it; else null after saying why, as Office would not let the user act.</summary>
        private ADXRibbonCustomControl Available(string id)
        {
            ADXRibbonCustomControl control = module.FindRibbonControl(id);
            if (control == null)
                throw new ArgumentException("no ribbon control '" + id + "'");
            if (module.IsRibbonControlAvailable(control))
                return control;
            string why = !control.Visible ? "hidden" : !control.Enabled ? "disabled" : "in a disabled or hidden group or tab";
            Console.WriteLine("refused: '" + id + "' is " + why);
            return null;
        }

        private static void Describe(ADXRibbonCustomControl control, int depth)
        {
            StringBuilder line = new StringBuilder(new string(' ', depth * 2));
            line.Append(control.GetType().Name.Replace("ADXRibbon", "")).Append(' ').Append(control.Id);
            line.Append(" \"").Append(control.Caption).Append('"');
            line.Append(control.Enabled ? " enabled" : " disabled");
            line.Append(control.Visible ? " visible" : " hidden");
            ADXRibbonButton button = control as ADXRibbonButton;
            if (button != null && button.ToggleButton)
                line.Append(button.Pressed ? " pressed" : " not-pressed");
            ADXRibbonCustomDropDown dropDown = control as ADXRibbonCustomDropDown;
            if (dropDown != null)
                line.Append(" items=").Append(string.Join(",", dropDown.Items.Select(i => i.Id))).Append(" selected=").Append(dropDown.SelectedItemId);
            Console.WriteLine(line);
            ADXRibbonControls children = (control as ADXRibbonTab)?.Controls ?? (control as ADXRibbonGroup)?.Controls
                ?? (control as ADXRibbonBox)?.Controls ?? (control as ADXRibbonButtonGroup)?.Controls
                ?? (control as ADXRibbonSplitButton)?.Controls ?? (control as ADXRibbonMenu)?.Controls;
            if (children != null)
            {
                foreach (ADXRibbonCustomControl child in children)
                    Describe(child, depth + 1);
            }
        }

        /// <summary>A public method of the module, as the workbook's VBA calls it through COMAddIns; the result is printed.</summary>
        private void Call(List<string> tokens)
        {
            // Where VBA would reach the module late-bound through COMAddIns with typed arguments,
            // this takes the first public instance method whose name matches case-insensitively
            // and whose parameter count equals the argument count. Each text argument is converted
            // with Convert.ChangeType in the invariant culture, so a value that does not convert
            // throws, and Run reports it.
            string name = tokens[0];
            List<string> args = tokens.Skip(1).ToList();
            MethodInfo method = module.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
            if (method == null)
                throw new ArgumentException("the module has no public method " + name + " with " + args.Count + " argument(s)");
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Count];
            for (int i = 0; i < args.Count; i++)
                values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            object result = method.Invoke(module, values);
            Console.WriteLine(method.ReturnType == typeof(void) ? "done" : "= " + Convert.ToString(result, CultureInfo.InvariantCulture));
        }

        #endregion

        #region Dialogs

        private static IEnumerable<Form> Dialogs()
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
        }

        /// <summary>Says once when a dialog has opened.</summary>
        public void AnnounceDialogs()
        {
            List<Form> forms = Dialogs().ToList();
            foreach (Form form in forms.Where(f => !announced.Contains(f)))
                Console.WriteLine("dialog opened: " + Title(form));
            announced = forms;
        }

        private List<Form> announced = new List<Form>();

        private static string Title(Form form)
        {
            string line = form.GetType().Name + " name=" + form.Name + " \"" + form.Text + "\"" + (form.Modal ? " modal" : "");
            // Mono's message box draws its text itself.
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return message == null ? line : line + " message: " + message.GetValue(form);
        }

        private static void ListDialogs()
        {
            List<Form> forms = Dialogs().ToList();
            if (forms.Count == 0)
                Console.WriteLine("no dialogs");
            foreach (Form form in forms)
            {
                Console.WriteLine(Title(form));
                ListControls(form, 1);
            }
        }

        private static void ListControls(Control parent, int depth)
        {
            foreach (Control control in parent.Controls)
            {
                if (!control.Visible)
                    continue;
                StringBuilder line = new StringBuilder(new string(' ', depth * 2));
                line.Append(control.GetType().Name).Append(" name=").Append(control.Name);
                if (!string.IsNullOrEmpty(control.Text))
                    line.Append(" \"").Append(control.Text).Append('"');
                CheckBox check = control as CheckBox;
                if (check != null)
                    line.Append(check.Checked ? " checked" : " unchecked");
                RadioButton radio = control as RadioButton;
                if (radio != null)
                    line.Append(radio.Checked ? " checked" : " unchecked");
                ComboBox combo = control as ComboBox;
                if (combo != null)
                    line.Append(" items=").Append(string.Join("|", combo.Items.Cast<object>()));
                if (!control.Enabled)
                    line.Append(" disabled");
                Console.WriteLine(line);
                ListControls(control, depth + 1);
            }
        }

        /// <summary>dialog &lt;name&gt; set &lt;control&gt; &lt;text&gt; | dialog &lt;name&gt; click &lt;button&gt;</summary>
        private static void Dialog(List<string> tokens)
        {
            if (tokens.Count < 3)
                throw new ArgumentException("expected: dialog <name> set <control> <text> | dialog <name> click <button>");
            Form form = Dialogs().LastOrDefault(f => Matches(f.Name, tokens[0]) || Matches(f.Text, tokens[0]) || Matches(f.GetType().Name, tokens[0]));
            if (form == null)
                throw new ArgumentException("no open dialog '" + tokens[0] + "'");
            Control control = Find(form, tokens[2]);
            if (control == null)
                throw new ArgumentException("no control '" + tokens[2] + "' in dialog '" + tokens[0] + "'");
            switch (tokens[1].ToLowerInvariant())
            {
                case "set":
                    string value = string.Join(" ", tokens.Skip(3));
                    CheckBox check = control as CheckBox;
                    RadioButton radio = control as RadioButton;
                    if (check != null)
                        check.Checked = bool.Parse(value);
                    else if (radio != null)
                        radio.Checked = bool.Parse(value);
                    else
                        control.Text = value;
                    break;
                case "click":
                    if (!control.Enabled)
                    {
                        Console.WriteLine("refused: '" + tokens[2] + "' is disabled");
                        return;
                    }
                    IButtonControl button = control as IButtonControl;
                    if (button != null)
                        button.PerformClick();
                    else
                        control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
                    break;
                default:
                    throw new ArgumentException("expected set or click, got '" + tokens[1] + "'");
            }
        }

        private static Control Find(Control parent, string key)
        {
            foreach (Control control in parent.Controls)
            {
                if (control.Visible && (Matches(control.Name, key) || Matches(control.Text.Replace("&", ""), key)))
                    return control;
                Control found = Find(control, key);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static bool Matches(string text, string key)
        {
            return !string.IsNullOrEmpty(text) && string.Equals(text.Trim(), key, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        /// <summary>Words split at spaces; "double quotes" keep spaces in one word.</summary>
        private static List<string> Tokens(string text)
        {
            List<string> tokens = new List<string>();
            foreach (Match match in Regex.Matches(text, "\"([^\"]*)\"|(\\S+)"))
                tokens.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
            return tokens;
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
                return text.Substring(1, text.Length - 2);
            return text;
        }
    }
}
