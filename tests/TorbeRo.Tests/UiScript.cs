/*
 * Plays a queue of match-and-act steps against the forms the program opens, in the order the steps
 * were chained. A Windows Forms timer polls on the UI thread, so steps are taken only while
 * something pumps messages: Pump, a modal dialog or Main's own loop. Done reports whether every
 * step has been taken. Field and Host help tests reach private state and show an options page by
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace TorbeRo.Tests
{
    /// <summary>
    /// Answers modal dialogs: each step waits until the topmost open form matches, then acts on it from the message loop.
    /// After 30 s without a match every open form is closed so that a broken flow fails instead of hanging.
    /// </summary>
    public sealed class UiScript : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it.
        /// </summary>
        private readonly Timer m_timer = new Timer { Interval = 50 };
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> m_steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        /// <summary>
        /// The deadline is set once, so the 30 s covers the whole script rather than each step.
        /// </summary>
        private readonly DateTime m_deadline = DateTime.Now.AddSeconds(30);

        public UiScript()
        {
            m_timer.Tick += Tick;
            m_timer.Start();
        }

        public UiScript On<T>(Action<T> act) where T : Form
        {
            // Requiring Visible keeps a step from acting on a form that is not yet shown.
            m_steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T && f.Visible, f => act((T)f)));
            return this;
        }

        public UiScript CloseMessageBox()
        {
            // The message box form is matched by the name of its type, since that type is not
            // referenced here.
            m_steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm", f => f.Close()));
            return this;
        }

        public bool Done { get { return m_steps.Count == 0; } }

        private void Tick(object sender, EventArgs e)
        {
            FormCollection forms = Application.OpenForms;
            // The last open form is taken as the topmost one.
            Form top = forms.Count > 0 ? forms[forms.Count - 1] : null;
            if (top != null && m_steps.Count > 0 && m_steps.Peek().Key(top))
            {
                Action<Form> act = m_steps.Dequeue().Value;
                // The step is dequeued before acting, so a later tick cannot take it again.
                // BeginInvoke runs the action after this tick returns, outside the timer callback.
                top.BeginInvoke(new Action(() => act(top)));
            }
            else if (DateTime.Now > m_deadline)
            {
                m_timer.Stop();
                // Forms are closed from last to first because closing one removes it from the
                // collection.
                for (int i = forms.Count - 1; i >= 0; i--)
                    forms[i].Close();
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }

        public static T Field<T>(object owner, string name)
        {
            // DeclaredOnly finds only the fields a type declares itself, so the walk moves through
            // base classes to reach a private field declared on a parent.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// An options page in a plain form, initialised as BaseTabForm does.
        /// </summary>
        public static Form Host(UserControl page)
        {
            var form = new Form();
            page.Dock = DockStyle.Fill;
            form.Controls.Add(page);
            // The page is initialised after the form is shown, and the queued messages are then
            // processed before the form is returned.
            form.Show();
            ((IOptionsPage)page).Init();
            Application.DoEvents();
            return form;
        }
    }
}
