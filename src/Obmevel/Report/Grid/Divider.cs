/*
 * A grid row that identifies itself as a divider, styles its cells from the grid pattern's divider
 * cell and, when visited, opens itself, visits each cell and then exits.
 */
using System;

namespace Obmevel.Report.Grid
{
    class Divider : Row, IDivider
    {

        private bool _inner;

        public Divider(Report report, Grid grid) : base(report, grid)
        {
        }

        public override ElementType Type
        {
            get { return ElementType.GridDivider; }
        }

        public bool Inner
        {
            get { return _inner; }
            set { _inner = value; }
        }

        /// <summary>
        /// A grid without a pattern leaves the cell unstyled.
        /// </summary>
        protected override void ApplyPattern(ICell cell)
        {
            if (_grid.Pattern != null)
            {
                _grid.Pattern.Divider.Cell.Apply(cell);
            }
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);

            // Cells are visited between Process and Exit, so the visitor sees them nested inside
            // this divider.
            foreach (Cell c in _cells)
            {
                c.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}
