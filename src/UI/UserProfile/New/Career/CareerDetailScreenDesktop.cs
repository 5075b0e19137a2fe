/*
 * Adds directional navigation to the career screen. A UINavigation component is added in
 * Initialize, and the graph is rebuilt in Start and again whenever the timeline's items change.
 * Each rebuild clears all nodes, registers the back button, the more-info button (a node
 * subclasses may omit) and the timeline buttons, then links them. The first timeline node becomes
 * the default focus, or the back button when the timeline has no buttons.
 */
using System.Collections.Generic;
using System.Linq;
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.UserProfile.New.Career.Timeline;
using UnityEngine.UI;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerDetailScreenDesktop : CareerDetailScreenBase
    {
        protected UINavigation navigation;

        protected override void Start()
        {
            base.Start();
            UpdateNavigation();
        }

        protected override void Initialize()
        {
            base.Initialize();
            navigation = this.AddComponent<UINavigation>();
        }

        protected override void OnTimelineViewItemsChanged()
        {
            base.OnTimelineViewItemsChanged();
            UpdateNavigation();
        }

        private List<Node> GetTimelineNavigationNodes(CareerTimelineView timelineView)
        {
            var nodes = new List<Node>();
            // Each timeline button is registered with the navigation as it is enumerated, and its
            // node is kept in order.
            nodes.AddRange(timelineView.GetNavigationButtons().Select(b => navigation.Add(b)));
            return nodes;
        }

        protected virtual Node GetMoreInfoNode() => navigation.Add(MoreInfoButton.ButtonComponent);

        private void UpdateNavigation()
        {
            // Clearing first drops nodes for timeline buttons that no longer exist.
            navigation.Clear();

            var backButtonNode = navigation.Add(BackButton.ButtonComponent);
            var moreInfoNode = GetMoreInfoNode();
            var timelineNodes = GetTimelineNavigationNodes(CareerTimelineView);
            NavigationNodesFactory.CreateListNavigation(timelineNodes, null, null, null, backButtonNode);
            var selectableNode = timelineNodes.FirstOrDefault();
            // From the back button, down leads to the first timeline node and right to more-info;
            // either target may be null.
            backButtonNode.Down(selectableNode).Right(moreInfoNode);
            // The null-conditional skips these links when the subclass returns no more-info node.
            moreInfoNode?.Left(backButtonNode).Down(selectableNode);

            navigation.Default = selectableNode ?? backButtonNode;
            navigation.UpdateTopology();
        }
    }
}
