// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The lines of an area. New lines take the lowest free line address from 1 up.
    /// </summary>
    public class LineCollection : DomCollection, IEnumerable<Line>
    {
        internal LineCollection(Area _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        public static ushort MaximumLines { get { return 16; } }
        public ushort MaximumAllowedLines { get { return MaximumLines; } }
        public Area Parent { get; }
        public Line this[int index] { get { return ItemAt<Line>(index); } }
        public Line this[string name] { get { return Items<Line>().FirstOrDefault(u_line => u_line.Name == name); } }
        public Line this[ushort address] { get { return Items<Line>().FirstOrDefault(u_line => u_line.Address == address); } }

        /// <summary>
        /// Adds _wCount lines named _sName on the lowest free addresses (medium TP when null).
        /// </summary>
        public IEnumerable<Line> Add(string name, ushort count, MediumType mediumType = null)
        {
            List<Line> u_liLines = new List<Line>();
            for (int i = 0; i < count; i++)
            {
                ushort u_wAddress = 1;
                while (this[u_wAddress] != null)
                {
                    u_wAddress++;
                }
                if (u_wAddress >= MaximumLines)
                {
                    throw new InvalidOperationException("No free line address left in area " + Parent.Address + ".");
                }
                Line u_line = new Line(this, u_wAddress, name, mediumType);
                AddItem(u_line);
                u_liLines.Add(u_line);
            }
            return u_liLines;
        }

        public IEnumerable<Line> Add(string name, MediumType mediumType = null) { return Add(name, 1, mediumType); }
        public IEnumerable<Line> Add(MediumType mediumType = null) { return Add(string.Empty, 1, mediumType); }

        public IEnumerable<Line> Copy(IEnumerable<Line> sourceLines, ushort copyCount) { throw new NotSupportedException(); }
        public void Delete(Line line) { throw new NotSupportedException(); }
        public void Delete(IEnumerable<Line> lines) { throw new NotSupportedException(); }

        public new IEnumerator<Line> GetEnumerator() { return Items<Line>().GetEnumerator(); }
    }
}
