/*
 * Runs the virtual partner selection screen for one route using two list controllers: one for
 * partners loaded from the server and one for the partners chosen so far. Assigning each list
 * controller connects its click callback, and for the available list its paging callback, back
 * into this class. Selecting or deselecting moves the item between the lists, marks it in the
 * available list, and saves the whole chosen list through RouteManager for SelectedRouteId.
 * Search, sort type and sort order each store their value and reload page 0 as a new search.
 * Closing saves once more and asks the route dashboard to refresh its counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Sydenor.Backend.Http;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.VirtualPartner;
using Sydenor.UI.Common.Screens;

namespace Sydenor.UI.Dashboard.VirtualPartners
{
    public class VirtualPartnersScreenController : BaseScreenController
    {
        VirtualPartnersListViewController availablePartnersController;
        VirtualPartnersListViewController selectedPartnersController;

        VirtualPartnersScreenBase view;

        /// <summary>
        /// Starts out sorted by time. GetNameOrder and GetTimeOrder combine this with order to
        /// build the sort flags of the request.
        /// </summary>
        VirtualPartnerOrderType orderType = VirtualPartnerOrderType.Time;
        VirtualPartnerOrder order;
        /// <summary>
        /// Kept so that paging and re-sorting reuse the last searched name.
        /// </summary>
        string searchedUserName;

        RouteManager routeManager;

        /// <summary>
        /// OnClose calls this, so it must be set before the screen closes.
        /// </summary>
        public RouteDashboardViewController RouteDashboardController { get; set; }
        /// <summary>
        /// Route used both to fetch partners and to load and save the chosen ones.
        /// </summary>
        public int SelectedRouteId { get; set; }

        /// <summary>
        /// Must be assigned before any load, because LoadVirtualPartners writes LastLoadedCount to
        /// it. The setter routes paging and clicks from this list back here.
        /// </summary>
        public VirtualPartnersListViewController AvailableVirtualPartnersController {
            get { return availablePartnersController; }
            set {
                availablePartnersController = value;
                availablePartnersController.IndicateSelected = true;
                availablePartnersController.UpdatedList = true;
                availablePartnersController.LoadPageAction = LoadVirtualPartners;
                availablePartnersController.VirtualPartnerSelectionChanged = AvailablePartnersItemClicked;
            }
        }

        /// <summary>
        /// Every click on the selected list deselects that partner.
        /// </summary>
        public VirtualPartnersListViewController SelectedVirtualPartnersController {
            get { return selectedPartnersController; }
            set {
                selectedPartnersController = value;
                selectedPartnersController.IndicateSelected = false;
                selectedPartnersController.VirtualPartnerSelectionChanged = SelectedPartnersItemClicked;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            SetCrashHandlerScreenName("parters_selection");

            routeManager = IoC.Get<RouteManager>();

            view = GetComponent<VirtualPartnersScreenBase>();
        }

        public void AvailablePartnersItemClicked(VirtualPartnerData vp)
        {
            // Clicking an available partner that is already selected toggles it off.
            if (vp.Selected) {
                DeselectVirtualPartner(vp);
                return;
            }
            SelectVirtualPartner(vp);
            
        }

        public void SelectedPartnersItemClicked(VirtualPartnerData vp)
        {
            DeselectVirtualPartner(vp);
        }
        
        private void DeselectVirtualPartner(VirtualPartnerData vp)
        {
            selectedPartnersController.RemoveItem(vp);
            availablePartnersController.SetItemSelected(vp, false);
            // Saves after every change, so the stored choice always matches the selected list on
            // screen.
            routeManager.SaveChosenVirtualPartners(SelectedRouteId, selectedPartnersController.Data);
        }

        private void SelectVirtualPartner(VirtualPartnerData vp)
        {
            selectedPartnersController.AddItem(vp);
            availablePartnersController.SetItemSelected(vp, true);
            routeManager.SaveChosenVirtualPartners(SelectedRouteId, selectedPartnersController.Data);
        }
        
        public void Search(string userName)
        {
            searchedUserName = userName;
            // A search always starts again at page 0 and replaces the list.
            LoadVirtualPartners(0, true, userName);
        }

        public void SetOrderType(VirtualPartnerOrderType orderType)
        {
            this.orderType = orderType;
            LoadVirtualPartners(0, true);
        }

        public void SetOrder(VirtualPartnerOrder order)
        {
            this.order = order;
            LoadVirtualPartners(0, true);
        }

        public override void OnClose()
        {
            base.OnClose();
            routeManager.SaveChosenVirtualPartners(SelectedRouteId, selectedPartnersController.Data);
            RouteDashboardController.RefreshVirtualPartnersAndLiveRidersCount();
        }

        /// <summary>
        /// Paging callback from the list view: continues the current results rather than starting a
        /// new search, with the search's name filter.
        /// </summary>
        void LoadVirtualPartners(int page)
        {
            LoadVirtualPartners(page, false);
        }

        /// <summary>
        /// Pages hold 100 items; page 2 asks for offset 200. newSearch replaces the list instead of
        /// appending. Without a user name the last search's is kept (a new order keeps the search).
        /// </summary>
        async void LoadVirtualPartners(int page, bool newSearch, string userName = null)
        {
            // The indicator stays on until the results are added. If the screen is destroyed
            // during the request, the method returns early.
            view.SetWaitingIndicator(true);

            var data = await RouteManager.GetVirtualPartners(SelectedRouteId, new VirtualPartnerFilter {
                UserName = userName ?? searchedUserName,
                SortUserName = GetNameOrder(),
                SortDuration = GetTimeOrder()
            }, 100, page * 100);

            // The await can resume after this component is destroyed, and updating its views then
            // must be avoided.
            if (IsDestroyed) return;

            // A null result counts as an empty page, so the lists still update and the indicator
            // is hidden.
            if (data == null) data = new VirtualPartnerData[0];

            // The count is taken before filtering. If 100 partners arrive and 3 are filtered out,
            // 100 is still reported.
            availablePartnersController.LastLoadedCount = data.Count;
            data = FilterPrivateProfiles(data);
            // Stored choices are filtered the same way and saved back, so filtered profiles also
            // drop out of what is stored.
            var selected = routeManager.LoadChosenVirtualPartners(SelectedRouteId);
            if (selected != null && selected.Count > 0) {
                selected = FilterPrivateProfiles(selected);
                routeManager.SaveChosenVirtualPartners(SelectedRouteId, selected.ToList());
                foreach (var vp in data) {
                    // Loaded and stored partners are separate objects, so they are matched by
                    // ActivityId.
                    vp.Selected = selected.Any(sp => sp.ActivityId == vp.ActivityId);
                }
                foreach (var vp in selected) {
                    vp.Selected = true;
                }
                // Rebuilds the selected list from storage on each load. It is left unchanged when
                // nothing is stored.
                SelectedVirtualPartnersController.AddItems(selected, true);
            }
            AvailableVirtualPartnersController.AddItems(data, newSearch);
            view.SetWaitingIndicator(false);
        }

        // Workaround: the database is preceeded by mistake the users who are not probably
        // sharing their performance data -> filter them out by the average watt data
        private List<VirtualPartnerData> FilterPrivateProfiles(IEnumerable<VirtualPartnerData> virtualPartners)
        {
            return virtualPartners.Where(vp => vp.AveragePowerPerKg > 0).ToList();
        }

        /// <summary>
        /// Example: with orderType Name and order Descending, GetNameOrder returns false and
        /// GetTimeOrder returns null.
        /// </summary>
        bool? GetNameOrder()
        {
            if (orderType == VirtualPartnerOrderType.Time) return null;
            return order == VirtualPartnerOrder.Ascending;
        }

        bool? GetTimeOrder()
        {
            if (orderType == VirtualPartnerOrderType.Name) return null;
            return order == VirtualPartnerOrder.Ascending;
        }
    }
}
