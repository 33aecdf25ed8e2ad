using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives forms as a user does: acts on a form once it is shown (modal ones included) and
    /// clicks its buttons and menu items by their text.
    /// </summary>
    public static class Ui
    {
        private static int _pending;
        private static Exception _failure;

        /// <summary>
        /// Runs act on the next shown form of type T, from the message loop that shows it. Each
        /// call has a timer of its own, so a form that act opens can be acted on too. A failing
        /// act closes its form, and Check throws its exception.
        /// </summary>
        public static void When<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            _pending++;
            DateTime deadline = DateTime.Now.AddSeconds(30);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null && DateTime.Now > deadline)
                {
                    timer.Dispose();
                    Fail(new TimeoutException("no " + typeof(T).Name + " came up; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Text))),
                        Application.OpenForms.Cast<Form>().LastOrDefault());
                }
                if (form == null) return;
                timer.Dispose();
                _pending--;
                try
                {
                    act(form);
                }
                catch (Exception e)
                {
                    Fail(e, form);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Keeps the first failure and closes the form, which lets the act that opened it go on
        /// to its end.
        /// </summary>
        private static void Fail(Exception e, Form form)
        {
            _failure = _failure ?? e;
            if (form != null) form.Close();
        }

        /// <summary>
        /// Throws what an act threw, and fails when an act never ran.
        /// </summary>
        public static void Check()
        {
            Exception failure = _failure;
            int pending = _pending;
            _failure = null;
            _pending = 0;
            if (failure != null) throw new Exception("a form's act failed", failure);
            Assert.Equal(0, pending);
        }

        /// <summary>
        /// Shows the form modally; every act registered with When must have run by its end.
        /// </summary>
        public static DialogResult Run(Form form)
        {
            DialogResult result = form.ShowDialog();
            Check();
            return result;
        }

        /// <summary>
        /// Answers the next message box with the button of that text.
        /// </summary>
        public static void Answer(string button)
        {
            When<Form>(f => Find<Button>(f, b => b.Text.Replace("&", "") == button).PerformClick(), f => f.GetType().Name == "MessageBoxForm");
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T;
                if (found != null && match(found)) return found;
                found = Find(c, match);
                if (found != null) return found;
            }
            return null;
        }

        public static void Click(Control parent, string text)
        {
            Button button = Find<Button>(parent, b => b.Text == text);
            Assert.NotNull(button);
            button.PerformClick();
        }

        public static void Menu(Form form, string text)
        {
            MenuItem item = Items(form.Menu.MenuItems).FirstOrDefault(m => m.Text == text);
            Assert.True(item != null, "no menu item " + text);
            item.PerformClick();
        }

        private static IEnumerable<MenuItem> Items(Menu.MenuItemCollection items)
        {
            foreach (MenuItem item in items)
            {
                yield return item;
                foreach (MenuItem sub in Items(item.MenuItems)) yield return sub;
            }
        }

        /// <summary>
        /// A private field of a form, for what only the screen shows.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }
    }
}
