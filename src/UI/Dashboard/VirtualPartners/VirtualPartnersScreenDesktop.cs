/*
 * Desktop version of the partner selection screen. It uses the desktop title view and builds a
 * focus-navigation graph with UINavigation over the close button, the filter controls and the
 * visible cards of both lists. The graph is rebuilt from scratch each time either list's visible
 * items change. The filter row links left and right from name sort to the search input and then
 * the close button, and down to the first available card. Available cards form a vertical chain
 * under the search input, and selected cards form a chain under the close button. Each column's
 * first card is the sideways target from the other column.
 */
using System.Collections.Generic;
using System.Linq;
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.Common.Title;
using PeldaRia.UI;
using PeldaRia.UI.ListView;
using PeldaRia.UI.Layouter;
using Node = Sydenor.UI.Common.Navigation.Node;

namespace Sydenor.UI.Dashboard.VirtualPartners
{
    public class VirtualPartnersScreenDesktop : VirtualPartnersScreenBase
    {
        UINavigation navigation;

        protected override TitleViewBase CreateTitleView()
        {
            return UIRect.Create<TitleViewDesktop>(transform);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Visible items change with scrolling and reloads, and each change rebuilds the graph.
            availablePartnersList.OnVisibleItemsChanged.AddListener(UpdateNavigation);
            selectedPartnersList.OnVisibleItemsChanged.AddListener(UpdateNavigation);

            navigation = this.AddComponent<UINavigation>();
            navigation.AnimateTransition = false;

            var index = navigation.transform.GetSiblingIndex();
            navigation.transform.SetSiblingIndex(index - 1);

            // The initial build; without it there would be no graph until a list changed.
            UpdateNavigation();
        }

        void UpdateNavigation()
        {
            if (!navigation.enabled) return;
            
            // Clearing first keeps cards that have scrolled away from lingering as nodes.
            navigation.Clear();

            Node closeButton = navigation.Add(titleView.CloseButton.ButtonComponent);
            
            Node nameSortButton = navigation.Add(availablePartnersFilter.NameSortButton.ButtonComponent);
            Node timeSortButton = navigation.Add(availablePartnersFilter.TimeSortButton.ButtonComponent);
            Node ascendingButton = navigation.Add(availablePartnersFilter.AscendingButton.ButtonComponent);
            Node descendingButton = navigation.Add(availablePartnersFilter.DescendingButton.ButtonComponent);
            Node searchButton = navigation.Add(availablePartnersFilter.SearchButton.ButtonComponent);
            Node searchInput = navigation.Add(availablePartnersFilter.SearchInput.InputFieldComponent);
            
            var availablePartnersCards = new List<Node>();
            foreach (var card in availablePartnersList.VisibleItems)
            {
                var cardNode = navigation.Add(card.SelectableComponent);
                availablePartnersCards.Add(cardNode);
            }

            var selectedPartnersCards = new List<Node>();
            foreach (var card in selectedPartnersList.VisibleItems)
            {
                var cardNode = navigation.Add(card.SelectableComponent);
                selectedPartnersCards.Add(cardNode);
            }

            var firstAvailablePartnersCard = availablePartnersCards.FirstOrDefault();
            var firstSelectedPartnersCard = selectedPartnersCards.FirstOrDefault();

            // Down from the close button goes to the first selected card, or to the first
            // available card when nothing is selected.
            closeButton.Left(searchInput).Down(firstSelectedPartnersCard ?? firstAvailablePartnersCard);

            nameSortButton.Right(timeSortButton).Down(firstAvailablePartnersCard);
            timeSortButton.Left(nameSortButton).Right(ascendingButton).Down(firstAvailablePartnersCard);
            ascendingButton.Left(timeSortButton).Right(descendingButton).Down(firstAvailablePartnersCard);
            descendingButton.Left(ascendingButton).Right(searchButton).Down(firstAvailablePartnersCard);
            searchButton.Left(descendingButton).Right(searchInput).Down(firstAvailablePartnersCard);
            searchInput.Left(searchButton).Right(closeButton).Down(firstAvailablePartnersCard);

            for (int i = 0; i < availablePartnersCards.Count; i++)
            {
                // The first available card moves up to the search input. The last card gets null
                // as its down neighbour.
                var upCardX = i > 0 ? availablePartnersCards[i-1] : searchInput;
                var downCardY = i < availablePartnersCards.Count - 1 ? availablePartnersCards[i+1] : null;
                // Moving right jumps to the first selected card, or to the close button when there
                // are no selected cards.
                var rightCardX = firstSelectedPartnersCard ?? closeButton;
                availablePartnersCards[i].Up(upCardX).Right(rightCardX).Down(downCardY);
            }

            for (int i = 0; i < selectedPartnersCards.Count; i++)
            {
                // The selected column hangs under the close button, and its left neighbour is the
                // first available card or else the search input.
                var upCardX = i > 0 ? selectedPartnersCards[i - 1] : closeButton;
                var downCardY = i < selectedPartnersCards.Count - 1 ? selectedPartnersCards[i+1] : null;
                var leftCardX = firstAvailablePartnersCard ?? searchInput;
                selectedPartnersCards[i].Left(leftCardX).Up(upCardX).Right(closeButton).Down(downCardY);
            }

            // The close button gets focus by default. UpdateTopology runs only after all links are
            // set.
            navigation.Default = closeButton;
            navigation.UpdateTopology();
        }
    }
}
