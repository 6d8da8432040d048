// Part of the phone platform stand-in: the phone's screen for a person at the console. Each line of
// standard input is a touch: "show" writes what the shown page shows, "tap TEXT" taps the button,
// toolbar item, list row or list item with that text (the side menu included), "type TEXT" types
// into the page's search or text entry, "back" goes back.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Stubs.HeadlessPlatform
{
    public static class Touch
    {
        public static void ReadFrom(TextReader input)
        {
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    var command = line.Trim();
                    Platform.BeginInvoke(() => Run(command));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Run(string command)
        {
            var verb = command.Split(' ')[0];
            var text = command.Substring(verb.Length).Trim();
            var page = Platform.ShownPage;
            if (page == null)
            {
                return;
            }
#pragma warning disable CS0618 // MasterDetailPage is what the app uses
            // The side menu's page is always searched and shown alongside the top page, even while
            // the menu is closed, whereas on a phone its items can be tapped only once the menu is
            // open.
            var screens = Application.Current.MainPage is MasterDetailPage master ? new[] { page, master.Master } : new[] { page };
#pragma warning restore CS0618
            switch (verb)
            {
                case "show":
                    Show(screens);
                    break;
                case "type" when Visible(page).OfType<Entry>().FirstOrDefault() is Entry entry:
                    entry.Text = text;
                    break;
                case "back":
                    page.Navigation.PopAsync();
                    break;
                case "tap" when screens.Any(screen => Tap(screen, text)):
                    break;
                default:
                    Console.WriteLine("Nothing to do for \"" + command + "\"; try show, tap TEXT, type TEXT or back");
                    break;
            }
        }

        private static bool Tap(Page screen, string text)
        {
            var toolbarItem = screen.ToolbarItems.FirstOrDefault(t => t.Text == text || (t.IconImageSource as FileImageSource)?.File == text);
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return true;
            }
            var button = Visible(screen).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                button.SendClicked();
                return true;
            }
            foreach (var list in Visible(screen).OfType<ListView>().Where(l => l.ItemsSource != null))
            {
                var groups = Groups(list);
                for (var group = 0; group < groups.Length; group++)
                {
                    var row = Names(groups[group]).ToList().IndexOf(text);
                    if (row >= 0)
                    {
                        list.NotifyRowTapped(group, row, null);
                        return true;
                    }
                }
            }
            foreach (var items in Visible(screen).OfType<CollectionView>())
            {
                var item = items.ItemsSource?.Cast<object>().FirstOrDefault(i => Name(i) == text);
                if (item != null)
                {
                    items.SelectedItem = item;
                    return true;
                }
            }
            return false;
        }

        private static void Show(Page[] screens)
        {
            foreach (var screen in screens)
            {
                Console.WriteLine($"[{screen.GetType().Name} \"{screen.Title}\"] " + string.Join(" | ", screen.ToolbarItems.Select(t => t.Text ?? (t.IconImageSource as FileImageSource)?.File)));
                foreach (var element in Visible(screen))
                {
                    switch (element)
                    {
                        case Label label when Readable(label.Text):
                            Console.WriteLine("  " + label.Text);
                            break;
                        case Entry entry:
                            Console.WriteLine($"  entry: {entry.Text} ({entry.Placeholder})");
                            break;
                        case Button button when Readable(button.Text):
                            Console.WriteLine($"  button: {button.Text}");
                            break;
                        case ListView list when list.ItemsSource != null:
                            foreach (var group in Groups(list))
                            {
                                Console.WriteLine("  " + (list.IsGroupingEnabled ? Name(group) : "list") + ": " + string.Join(" | ", Names(group)));
                            }
                            break;
                        case CollectionView items when items.ItemsSource != null:
                            Console.WriteLine("  choose: " + string.Join(" | ", Names(items.ItemsSource).Select(n => items.SelectedItem != null && Name(items.SelectedItem) == n ? "[" + n + "]" : n)));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The elements shown on the screen: each visible with all its parents, rows of lists aside.
        /// </summary>
        private static VisualElement[] Visible(Element screen) =>
            screen.Descendants().OfType<VisualElement>().Where(element =>
            {
                for (Element e = element; e != null; e = e.Parent)
                {
                    if (e is Cell || e is VisualElement visual && !visual.IsVisible)
                    {
                        return false;
                    }
                }
                return true;
            }).ToArray();

        /// <summary>
        /// Icon font glyphs (the private use area) are left out.
        /// </summary>
        private static bool Readable(string text) => text != null && text.Any(c => c < '\uE000' || c > '\uF8FF');

        /// <summary>
        /// A grouped list's groups, or the one list of rows.
        /// </summary>
        private static IEnumerable[] Groups(ListView list) =>
            list.IsGroupingEnabled ? list.ItemsSource.Cast<IEnumerable>().ToArray() : new[] { list.ItemsSource };

        private static string[] Names(IEnumerable items) => items.Cast<object>().Select(Name).ToArray();

        private static string Name(object item) => item.GetType().GetProperty("Name")?.GetValue(item) as string ?? item.ToString();
    }
}
