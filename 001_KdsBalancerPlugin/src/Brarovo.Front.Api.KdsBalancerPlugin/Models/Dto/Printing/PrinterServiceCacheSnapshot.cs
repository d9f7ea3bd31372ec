/*
 * Captures the current state of a PrinterServiceCache. Each dictionary is copied into a new
 * instance, so a later FillCache that clears and refills the cache leaves the snapshot unchanged.
 * The copy is shallow: Sections, ExpoTerminal, the tag groups, and the Terminal and section
 * objects inside the maps are shared with the cache.
 */
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config;
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Printing
{
    public sealed class PrinterServiceCacheSnapshot
    {
        public IReadOnlyList<IRestaurantSection> Sections { get; private set; }

        public Dictionary<string, IRestaurantSection> SectionByTerminalId { get; private set; }

        public Dictionary<string, Terminal> SpecGrillTerminalByCode { get; private set; }

        public Dictionary<Terminal, int> QueueCodeByTerminal { get; private set; }

        public Dictionary<int, QueueGroup> QueueGroupByCode { get; private set; }

        public Terminal ExpoTerminal { get; private set; }

        public IProductTagGroup SmartGrillTag { get; private set; }

        public IProductTagGroup PrintSpecGrillTag { get; private set; }

        public PrinterServiceCacheSnapshot(PrinterServiceCache printerServiceCache)
        {
            Sections = printerServiceCache.Sections;
            SectionByTerminalId = new Dictionary<string, IRestaurantSection>(printerServiceCache.SectionByTerminalId);
            SpecGrillTerminalByCode = new Dictionary<string, Terminal>(printerServiceCache.SpecGrillTerminalByCode);
            // The copy keeps the same Terminal instances as keys, and these compare by reference,
            // so lookups still need those exact objects.
            QueueCodeByTerminal = new Dictionary<Terminal, int>(printerServiceCache.QueueCodeByTerminal);
            QueueGroupByCode = new Dictionary<int, QueueGroup>(printerServiceCache.QueueGroupByCode);
            ExpoTerminal = printerServiceCache.ExpoTerminal;
            SmartGrillTag = printerServiceCache.SmartGrillTag;
            PrintSpecGrillTag = printerServiceCache.PrintSpecGrillTag;
        }
    }
}
