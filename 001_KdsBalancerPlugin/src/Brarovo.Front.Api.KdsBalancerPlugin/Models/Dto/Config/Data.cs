/*
 * Root configuration container holding the lists of queue types, queue groups and terminal
 * configurations; it carries no JSON attributes.
 */
using System.Collections.Generic;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Models.Dto.Config
{
    public sealed class Data
    {
        public List<QueueType> QueueTypes { get; set; }

        public List<QueueGroup> QueueGroups { get; set; }

        /// <summary>
        /// Конфигурации терминалов
        /// </summary>
        public List<Terminal> Terminals { get; set; }
    }
}
