/*
 * A quick-table row that reports itself as a footer and stores a Repeat flag, false by default.
 * Process walks it depth-first: the visitor receives the footer, then each cell from the inherited
 * list, then an Exit call for the footer.
 */
using System;
using System.Xml.Serialization;
using Obmevel.Interop;

namespace Obmevel.Report.QuickTable
{
    /// <summary>
    /// 快速表格表尾
    /// </summary>
    internal class Footer : Row, IFooter
    {
        private bool _repeat = false;

        public Footer(Report report, QuickTable table)
            : base(report, table)
        {

        }

        /// <summary>
        /// 元素类型
        /// </summary>
        public override ElementType Type
        {
            get { return ElementType.QuickTableFooter; }
        }

        /// <summary>
        /// 是否重复表尾
        /// </summary>
        public bool Repeat
        {
            get
            {
                return _repeat;
            }

            set
            {
                _repeat = value;
            }
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);

            foreach (Cell cell in _cells)
            {
                cell.Process(visitor);
            }

            // Exit follows all the cells, so the visitor can close footer state once its last cell
            // is done.
            visitor.Exit(this);
        }
    }
}
