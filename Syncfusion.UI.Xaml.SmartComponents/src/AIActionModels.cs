using System;
using System.Collections.Generic;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// One action of the JSON reply that SfSmartDataGridAIService's prompt asks for: the reply
    /// itself, or one of its "steps" when the action is "multi".
    /// </summary>
    internal class AIActionModels
    {
        /// <summary>The "action" key, or "type" inside steps.</summary>
        public string Action { get; set; }
        public string ColumnName { get; set; }
        public string Direction { get; set; }
        public string GroupBy { get; set; }
        /// <summary>What a "clear" action clears.</summary>
        public string Operation { get; set; }
        /// <summary>"AND" or "OR": how a highlightRow step joins the step before it.</summary>
        public string Operator { get; set; }
        public string Message { get; set; }
        public string HighlightColor { get; set; }
        public FilterPredicate FilterPredicate { get; set; }
        public FilterPredicate HighlightFilterPredicate { get; set; }
        public List<AIActionModels> Steps { get; } = new List<AIActionModels>();

        public AIActionType ActionType
            => Enum.TryParse(Action, true, out AIActionType type) && Enum.IsDefined(type) ? type : AIActionType.UNKNOWN;
    }
}
