using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace NetExam.Tests
{
    /// <summary>
    /// Driving forms through their own handlers: private fields and handlers by reflection, and the
    /// modal windows a handler opens answered from a timer on the test thread. Mono's private fields are used.
    /// </summary>
    public static class UI
    {
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null) return (T)fi.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Calls a private handler; with no args, (null, EventArgs.Empty) or (null, null) where e is a derived type.</summary>
        public static void Call(object o, string handler, params object[] args)
        {
            MethodInfo m = o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            if (args.Length == 0)
                args = new object[] { null, m.GetParameters()[1].ParameterType == typeof(EventArgs) ? EventArgs.Empty : null };
            try { m.Invoke(o, args); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        }

        /// <summary>
        /// Runs act: a MessageBox it opens is accepted with its first button (OK/Yes) and its text kept;
        /// another modal form goes to fill (closed when there is none). Returns the MessageBox texts.
        /// </summary>
        public static List<string> Answer(Action act, Action<Form> fill = null)
        {
            List<string> texts = new List<string>();
            Modal(act, f =>
            {
                if (f.GetType().Name != "MessageBoxForm") return fill ?? (g => g.Close());
                texts.Add(Field<string>(f, "msgbox_text"));
                Field<Button[]>(f, "buttons")[0].PerformClick();
                return null;
            });
            return texts;
        }

        /// <summary>Runs act, each modal form it opens (dialogs, message boxes) going to answer; returns "Type:Text" of each.</summary>
        public static List<string> Drive(Action act, Action<Form> answer)
        {
            List<string> seen = new List<string>();
            Modal(act, f =>
            {
                seen.Add(f.GetType().Name + ":" + f.Text);
                return answer;
            });
            return seen;
        }

        /// <summary>
        /// Runs act while a timer takes each modal window it opens, once, to take(f) in the timer's tick;
        /// the answer take returns is posted to the window, so the timer answers what that opens, and the
        /// window closed if left open. An exception closes the window and is thrown when act returns.
        /// </summary>
        static void Modal(Action act, Func<Form, Action<Form>> take)
        {
            HashSet<Form> seen = new HashSet<Form>();
            Exception error = null;
            Action<Form, Action> guard = (f, a) =>
            {
                try { a(); }
                catch (Exception ex) { error = ex; f.Close(); }
            };
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in new ArrayList(Application.OpenForms))
                        if (f.Modal && seen.Add(f))
                            guard(f, () =>
                            {
                                Action<Form> answer = take(f);
                                if (answer != null)
                                    f.BeginInvoke((MethodInvoker)(() => guard(f, () =>
                                    {
                                        answer(f);
                                        if (f.DialogResult == DialogResult.None) f.Close();   // never leave a test waiting
                                    })));
                            });
                };
                timer.Start();
                act();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>A left mouse click at a client point of c, as the window system delivers it.</summary>
        public static void Click(Control c, int x, int y)
        {
            foreach (int msg in new[] { 0x201, 0x202 })
                Call(c, "WndProc", Message.Create(c.Handle, msg, (IntPtr)(msg == 0x201 ? 1 : 0), (IntPtr)(y << 16 | x)));
        }

        //Mono's file dialog: type the name and press Open/Save
        public static void AcceptFile(FileDialog dlg, string path)
        {
            Field<ComboBox>(dlg, "fileNameComboBox").Text = path;
            Field<Button>(dlg, "openSaveButton").PerformClick();
        }
    }
}
