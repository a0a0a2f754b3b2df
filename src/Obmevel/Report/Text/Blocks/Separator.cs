/*
 * Separator units for text report blocks: a shared base reports the unit kind as separator, while
 * each subclass gives its own separator kind.
 */
namespace Obmevel.Report.Text.Blocks
{
    internal abstract class Separator: Unit
    {
        public Separator(Style style, Hyperlink hyperlink) : base(style, hyperlink) { }

        public override UnitType Type
        {
            get { return UnitType.Separator; }
        }
    }

    internal class EOLSeparator : Separator, ISeparator
    {
        public EOLSeparator(Style style, Hyperlink hyperlink) : base(style, hyperlink) { }

        /// <summary>
        /// Implemented explicitly, so this kind is reachable only through an ISeparator reference;
        /// the class's plain Type still reports the unit kind.
        /// </summary>
        SeparatorType ISeparator.Type { get { return SeparatorType.EOL; } }
    }

    internal class SpaceSeparator : Separator, ISeparator
    {
        public SpaceSeparator(Style style, Hyperlink hyperlink) : base(style, hyperlink) { }

        SeparatorType ISeparator.Type { get { return SeparatorType.Space; } }
    }
}
