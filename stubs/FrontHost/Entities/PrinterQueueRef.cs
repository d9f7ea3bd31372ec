// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api.Data.Print;

namespace Brarovo.Front.Host.Entities
{
    public sealed class PrinterQueueRef : IPrinterQueueRef
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
