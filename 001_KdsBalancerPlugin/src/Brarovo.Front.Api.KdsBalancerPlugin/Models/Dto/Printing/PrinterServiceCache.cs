/*
 * Builds printing lookup tables from the plugin context and the plugin configuration. The
 * constructor reads restaurant sections and product tag groups once and then calls FillCache.
 * FillCache rebuilds the terminal-derived tables from a given PluginConfiguration by clearing and
 * refilling the same dictionary instances in place. PrinterServiceCacheSnapshot copies those
 * dictionaries into separate instances.
 */
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.KdsBalancerPlugin.Configuration.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Printing
{
    public sealed class PrinterServiceCache
    {
        private const string SmartGrill = "SmartGrill";
        private const string GrillSlip = "PrintGrillSlip";

        public IReadOnlyList<IRestaurantSection> Sections { get; private set; }

        public Dictionary<string, IRestaurantSection> SectionByTerminalId { get; private set; }

        public Dictionary<string, Terminal> SpecGrillTerminalByCode { get; private set; }

        public Dictionary<Terminal, int> QueueCodeByTerminal { get; private set; }

        public Dictionary<int, QueueGroup> QueueGroupByCode { get; private set; }

        public Terminal ExpoTerminal { get; private set; }

        public IProductTagGroup SmartGrillTag { get; private set; }

        public IProductTagGroup PrintSpecGrillTag { get; private set; }

        public PrinterServiceCache(IPluginContextService pluginContextService, PluginConfiguration pluginConfiguration)
        {
            Sections = pluginContextService.GetRestaurantSections();
            SectionByTerminalId = new Dictionary<string, IRestaurantSection>();
            SpecGrillTerminalByCode = new Dictionary<string, Terminal>();
            QueueCodeByTerminal = new Dictionary<Terminal, int>();
            QueueGroupByCode = new Dictionary<int, QueueGroup>();
            var productTagGroups = pluginContextService.GetProductTagGroups();
            // Tag groups match by name, ignoring case. The first match wins, and the property
            // stays null when no group matches.
            SmartGrillTag = productTagGroups.FirstOrDefault(ptg => string.Equals(ptg.Name, SmartGrill, StringComparison.OrdinalIgnoreCase));
            PrintSpecGrillTag = productTagGroups.FirstOrDefault(ptg => string.Equals(ptg.Name, GrillSlip, StringComparison.OrdinalIgnoreCase));
            FillCache(pluginConfiguration);
        }

        /// <summary>
        /// Can be called again with a new configuration, but Sections and both tags keep the values
        /// the constructor read. Dictionary.Add throws on a duplicate key, such as two
        /// special-grill terminals with the same code, and this stops the fill before the remaining
        /// tables are rebuilt.
        /// </summary>
        public void FillCache(PluginConfiguration pluginConfiguration)
        {
            SectionByTerminalId.Clear();
            foreach (var terminal in pluginConfiguration.Terminals)
            {
                // Terminals with no printing section, or whose section id matches no known
                // section, are left out of this map.
                if (terminal.PrintingSection == null)
                {
                    continue;
                }

                var section = Sections.FirstOrDefault(s => s.Id == terminal.PrintingSection);
                if (section == null)
                {
                    continue;
                }

                SectionByTerminalId.Add(terminal.Id, section);
            }

            SpecGrillTerminalByCode.Clear();
            foreach (var terminal in pluginConfiguration.Terminals.Where(t => t.PrintingStatus == PrintingStatus.SpecialGril))
            {
                SpecGrillTerminalByCode.Add(terminal.Code, terminal);
            }

            QueueCodeByTerminal.Clear();
            foreach (var terminal in pluginConfiguration.Terminals)
            {
                // Keyed by the Terminal instance, and Terminal has no Equals override, so lookups
                // need the same objects from this configuration. The value is the first configured
                // queue code: [3, 5] gives 3, while an empty list or a missing OrdersPredicate
                // gives 0.
                QueueCodeByTerminal.Add(terminal, terminal.OrdersPredicate?.ShowQueueCodes.FirstOrDefault() ?? 0);
            }

            QueueGroupByCode.Clear();
            foreach (var queueGroup in pluginConfiguration.QueueGroups)
            {
                QueueGroupByCode.Add(queueGroup.Code, queueGroup);
            }

            // The first terminal with PickList printing status, or null when there is none.
            ExpoTerminal = pluginConfiguration.Terminals.FirstOrDefault(t => t.PrintingStatus == PrintingStatus.PickList);
        }
    }
}
