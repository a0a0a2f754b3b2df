/*
 * A quick-table row that reports itself as a divider and holds one Inner flag, false until set.
 * Process gives the divider to the visitor, then passes the same visitor to each inherited cell in
 * list order.
 */
using System;
using System.Xml.Serialization;
using Obmevel.Interop;

namespace Obmevel.Report.QuickTable
{
    /// <summary>
    /// 快速表格分隔线
    /// </summary>
    internal class Divider : Row, IDivider
    {
        private bool _inner = false;

        public Divider(Report report, QuickTable table)
            : base(report, table)
        {

        }

        public override ElementType Type
        {
            get { return ElementType.QuickTableDivider; }
        }

        /// <summary>
        /// 是否内部
        /// </summary>
        public bool Inner
        {
            get
            {
                return _inner;
            }

            set
            {
                _inner = value;
            }
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);

            foreach (Cell cell in _cells)
            {
                cell.Process(visitor);
            }

            // Exit runs only after the loop, so the visitor sees every cell between this divider's
            // enter and exit calls.
            visitor.Exit(this);
        }
    }
}
