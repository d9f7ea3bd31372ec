/*
 * Mutable modifier values for a template model: name, amount, default amount and a flag.
 */
namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Razor
{
    public sealed class TemplateModifierInfo
    {
        public decimal Amount { get; set; }

        public string Name { get; set; }

        public decimal DefaultAmount { get; set; }

        public bool SmartGrill { get; set; }
    }
}
