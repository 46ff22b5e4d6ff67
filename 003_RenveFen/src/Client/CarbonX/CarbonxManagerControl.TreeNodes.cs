namespace RenveFen.Client.CarbonX
{
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Nodes;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using RenveFen.Client.UserControls.Base;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;

    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, IDocumentControl
    {
        /// <summary>
        /// Creates a new DTO item node if its dto does not exist, OR, updates an existing DTO item node.
        /// </summary>
        /// <returns>A TreeListNode representing the newly created item node.</returns>
        private TreeListNode CreateOrUpdateItemNode<TDto>(TDto dto, string itemName, TreeListNode parentNode, Func<TDto, string> displayValue, string tooltipMessage = null) where TDto : DtoBase
        {
            // Id 0 marks an unsaved dto: it gets a placeholder child under parentNode, which is
            // expanded and selected; any other id updates or appends a real node.
            return dto.Id == 0
                ? AddNewItem()
                : ReplaceExistingItem();

            TreeListNode AddNewItem()
            {
                // Each call appends another placeholder; the shown code never checks for one
                // already present under the parent.
                var newItemNode = treeList.AppendNode(new object[] { "New " + itemName + "..." }, parentNode, NEW_NODE_TAG);
                parentNode.Expand();
                SelectNodeWithoutEvent(newItemNode);

                return newItemNode;
            }

            TreeListNode ReplaceExistingItem()
            {
                // An id match is tried first; failing that, a placeholder node is matched, so saving
                // a new record renames its placeholder in place; x.Tag.ToString() assumes every child
                // has a non-null Tag.
                var itemNode = parentNode.Nodes.FirstOrDefault(x => x.Tag is TDto itemDto && dto.Id == itemDto.Id) // Existing node
                    ?? parentNode.Nodes.FirstOrDefault(x => x.Tag.ToString() == NEW_NODE_TAG); // Or might be new node!

                if (itemNode != null)
                {
                    // Column 0 holds the caption, refreshed from the dto on every update.
                    itemNode[0] = displayValue(dto);
                    itemNode.Tag = dto;
                }
                else
                {
                    itemNode = treeList.AppendNode(new object[] { displayValue(dto) }, parentNode, tag: dto);
                }

                return itemNode;
            }
        }

        private TreeListNode CreateOrUpdateContainerNode<TDto>(TreeListNode parentNode, TDto dto, string name)
        {
            // Matches on both tag type and caption, so a company's Facilities and Years containers
            // stay apart even though both carry the same company dto; SingleOrDefault throws if
            // two siblings match.
            var companyEntitiesNode = parentNode.Nodes.SingleOrDefault(x => x.Tag is TDto && (x[0] as string) == name);

            if (companyEntitiesNode != null)
            {
                // The tag is swapped for the fresh dto so later reads see current data rather than
                // the one from the first build.
                companyEntitiesNode.Tag = dto;
                return companyEntitiesNode;
            }
            else
            {
                return treeList.AppendNode(new object[] { name }, parentNode, dto);
            }
        }

        /// <summary>
        /// Updates an existing DataProviderDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateDataProviderNode(DataProviderDto dto, TreeListNode parentNode)
        {
            // The provider node's caption is its trading name.
            var dataProviderNode = CreateOrUpdateItemNode(dto, "Data Provider", parentNode, (providerDto) => providerDto.TradingAs);

            // Containers and children are built only for saved records; a placeholder stays a
            // leaf.
            if (dto.Id <= 0) return;

            var linkedEntitiesNode = CreateOrUpdateContainerNode(dataProviderNode, dto, DATA_PROVIDER_ENTITIES_NODE_NAME);
            var yearsNode = CreateOrUpdateContainerNode(dataProviderNode, dto, DATA_PROVIDER_YEARS_NODE_NAME);

            foreach (var company in dto.Companies)
            {
                // The company name is both caption and lookup key, so renaming a company appends a
                // new node and leaves the old one in place.
                var companyNode = CreateOrUpdateContainerNode(linkedEntitiesNode, company, company.Name);
                var companyFacilitiesNode = CreateOrUpdateContainerNode(companyNode, company, ENTITY_FACILITIES_NODE_NAME);
                var companyProfilesNode = CreateOrUpdateContainerNode(companyNode, company, ENTITY_YEARS_NODE_NAME);

                CreateOrUpdateChildNodes(company.Facilities, companyFacilitiesNode, CreateOrUpdateFacilityNode);
                CreateOrUpdateChildNodes(company.CompanyYears, companyProfilesNode, CreateOrUpdateCompanyYearNode);
            }

            // Tax years hang under the provider's years container, apart from the per-company
            // years.
            CreateOrUpdateChildNodes(dto.Years, yearsNode, CreateOrUpdateYearNode);
        }

        /// <summary>
        /// Updates an existing FacilityDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateFacilityNode(FacilityDto dto, TreeListNode parentNode)
        {
            var facilityNode = CreateOrUpdateItemNode(dto, "Facility", parentNode, (facilityDto) => facilityDto.Name);

            if (dto.Id <= 0) return;

            var facilityActivitiesNode = CreateOrUpdateContainerNode(facilityNode, dto, FACILITY_ACTIVITIES_NODE_NAME);
            
            CreateOrUpdateChildNodes(dto.Activities, facilityActivitiesNode, CreateOrUpdateActivityNode);
        }

        /// <summary>
        /// Updates an existing ActivityDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateActivityNode(ActivityDto dto, TreeListNode parentNode)
        {
            // Activities show their IPCC code, not a name.
            var activityNode = CreateOrUpdateItemNode(dto, "Activity", parentNode, (activityDto) => activityDto.IPCCCode );

            if (dto.Id <= 0) return;

            var activityDevicesNode = CreateOrUpdateContainerNode(activityNode, dto, ACTIVITY_DEVICES_NODE_NAME);

            CreateOrUpdateChildNodes(dto.Devices, activityDevicesNode, CreateOrUpdateDeviceNode);
        }

        /// <summary>
        /// Updates an existing YearDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateYearNode(YearDto dto, TreeListNode parentNode)
        {
            CreateOrUpdateItemNode(dto, "Tax Year", parentNode, (yearDto) => yearDto.Description);
        }

        /// <summary>
        /// Updates an existing YearDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateYearNode(YearDto dto, TreeListNode parentNode, string tooltipMessage = null)
        {
            // The tooltip is passed through; the shown CreateOrUpdateItemNode takes it but does
            // not use it.
            CreateOrUpdateItemNode(dto, "Tax Year", parentNode, (yearDto) => yearDto.Description, tooltipMessage);
        }

        /// <summary>
        /// Updates an existing CompanyYearDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateCompanyYearNode(CompanyYearDto dto, TreeListNode parentNode)
        {
            var profileNode = CreateOrUpdateItemNode(dto, "Company Year", parentNode, (x) => x.Description);

            if (dto.Id <= 0) return;

            // Periods sit directly under the company-year node with no container node.
            CreateOrUpdateChildNodes(dto.Periods, profileNode, CreateOrUpdatePeriodNode);
        }

        /// <summary>
        /// Updates an existing DeviceDto node or creates a new one.
        /// </summary>
        private void CreateOrUpdateDeviceNode(DeviceDto dto, TreeListNode parentNode)
        {
            CreateOrUpdateItemNode(dto, "Device", parentNode, (deviceDto) => deviceDto.Name);
        }

        private void CreateOrUpdatePeriodNode(PeriodDto dto, TreeListNode parentNode)
        {
            CreateOrUpdateItemNode(dto, "Calculation Period", parentNode, (periodDto) => periodDto.Description);
        }
    }
}
