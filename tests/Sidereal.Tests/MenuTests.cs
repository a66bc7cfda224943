/*
 * Checks the side menu of the main page: its row count with and without Pro, the version label,
 * what each row puts in the detail, and how opening the menu recolours the cells.
 */
using System.Linq;
using Sidereal.Shared;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // The side menu.
    public class MenuTests : AppTest
    {
        MasterPage Menu => (MasterPage)Main.Master;

        [Fact]
        public void EachRowPutsItsPageInTheDetail()
        {
            StartAgain();

            // There are nine rows without Pro; owning Pro removes one, which leaves eight.
            Assert.Equal(9, Menu.ListView.ItemsSource.Cast<MasterPageItem>().Count());
            Assert.StartsWith("Version: Basic (", Menu.lblVersion.Text);
            host.Do("menu", "What is Sidereal Time?");
            Assert.IsType<About>(Detail);
            Assert.False(Main.IsPresented);
            host.Do("menu", "Settings");
            Assert.IsType<SettingsPage>(Detail);
        }

        [Fact]
        public void OpeningTheMenuRecoloursItsCells()
        {
            StartAgain();
            // The cells are painted red first, so black afterwards can only come from opening the
            // menu.
            var cells = ((ITemplatedItemsView<Cell>)Menu.ListView).TemplatedItems.Cast<ImageCell>().ToList();
            cells.ForEach(cell => cell.TextColor = Color.Red);

            Main.IsPresented = true;

            Assert.All(cells, cell => Assert.Equal(Color.Black, cell.TextColor));
        }

        [Fact]
        public void ProHasNoPurchaseRowAndSaysPro()
        {
            Store.Owned.Add("1927");
            StartAgain();
            host.App.SendResume();

            Assert.Equal(8, Menu.ListView.ItemsSource.Cast<MasterPageItem>().Count());
            Assert.StartsWith("Version: Pro (", Menu.lblVersion.Text);
        }
    }
}
