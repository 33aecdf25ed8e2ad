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
        private static readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> _pending = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private static readonly HashSet<Form> _handled = new HashSet<Form>();
        private static Timer _timer;

        /// <summary>
        /// Runs act on the next shown form of type T, from the message loop that shows it.
        /// </summary>
        public static void When<T>(Action<T> act) where T : Form
        {
            _pending.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
            if (_timer == null)
            {
                _timer = new Timer { Interval = 50 };
                _timer.Tick += delegate { Poll(); };
            }
            _timer.Start();
        }

        private static void Poll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                int i = _pending.FindIndex(p => p.Key(form));
                if (i < 0 || !form.Visible || _handled.Contains(form)) continue;
                Action<Form> act = _pending[i].Value;
                _pending.RemoveAt(i);
                _handled.Add(form);
                act(form);
                return;
            }
        }

        /// <summary>
        /// Shows the form modally; every act registered with When must have run by its end.
        /// </summary>
        public static DialogResult Run(Form form)
        {
            DialogResult result = form.ShowDialog();
            Assert.Empty(_pending);
            return result;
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
