/*
 * A quick-table row that reports itself as a header and keeps a Repeat flag, which starts false. A
 * visit calls the visitor's Process on the header, then processes each inherited cell in order
 * with the same visitor, and finally calls Exit.
 */
using System;
using System.Xml.Serialization;
using Obmevel.Interop;

namespace Obmevel.Report.QuickTable
{
    /// <summary>
    /// 快速表格表头
    /// </summary>
    internal class Header : Row, IHeader
    {
        /// <summary>
        /// This flag stays false unless the Repeat setter changes it, and Process never reads it.
        /// </summary>
        private bool _repeat = false;

        public Header(Report report, QuickTable table)
            : base(report, table)
        {
        }

        /// <summary>
        /// 类型
        /// </summary>
        public override ElementType Type
        {
            get { return ElementType.QuickTableHeader; }
        }

        /// <summary>
        /// 是否重复表头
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

            // Calling Exit only after the loop lets the visitor close the header once every cell
            // has been visited.
            visitor.Exit(this);
        }
    }
}
