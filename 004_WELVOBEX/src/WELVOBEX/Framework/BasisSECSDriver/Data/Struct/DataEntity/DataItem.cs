/*
 * Describes one node of a SECS data structure: a format code from eDataType, a name, a defined
 * length, a fixed flag and child items. Clone builds a deep copy through AddChild. The Length
 * property picks the effective size from the fixed flag, the defined length and the child count,
 * while GetLength and SetLength work on the raw stored length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WELVOBEX.Framework.BasisSECSDriver.Data;
using WELVOBEX.Framework.BasisSECSDriver;

namespace WELVOBEX.Framework.BasisSECSDriver.Data.Struct.DataEntity
{
    public class DataItem : IDisposable
    {
        /// <summary>
        /// Numeric codes for each data format; Any is also listed here.
        /// </summary>
        public enum eDataType
        {
            List = 1,
            I1 = 101,
            I2 = 105,
            I4 = 113,
            I8 = 97,
            F4 = 145,
            F8 = 129,
            Ascii = 65,
            Binary = 33,
            U1 = 165,
            U2 = 169,
            U4 = 177,
            U8 = 161,
            Bool = 37,
            Any = 254
        }

        private bool isFixed;
        private DataItem.eDataType dataType;
        /// <summary>
        /// Stored length, which the constructor sets only for fixed items; otherwise it stays 0
        /// until SetLength.
        /// </summary>
        private int length;
        private string dataName;
        private List<DataItem> children;
        private int defineLength;

        internal DataItem()
        {
            children = new List<DataItem>();
        }

        /// <summary>
        /// Dispose only sets children to null, so AddChild, Clone and fixed-item Length with a zero
        /// defined length then throw NullReferenceException.
        /// </summary>
        ~DataItem()
        {
            Dispose();
        }

        public void Dispose()
        {
            children = null;
        }

        internal DataItem(DataItem.eDataType pType, int pDefineLength, bool pFixed, string pName)
        {
            children = new List<DataItem>();

            dataType = pType;
            isFixed = pFixed;
            dataName = pName;
            defineLength = pDefineLength;
            if (isFixed)
            {
                length = pDefineLength;
            }
        }

        internal List<DataItem> GetChildren()
        {
            return this.children;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list show up in this item.
        /// </summary>
        internal void SetChildren(List<DataItem> value)
        {
            this.children = value;
        }

        internal DataItem Clone()
        {
            // The stored length is copied explicitly because the constructor sets it only for
            // fixed items.
            DataItem clone = new DataItem(this.dataType, this.defineLength,
                this.isFixed, this.dataName);
            clone.SetLength(this.GetLength());

            // Each child is cloned recursively, so the copy shares no child DataItem instances
            // with the original.
            foreach (DataItem child in children)
                clone.AddChild(child.Clone());

            return clone;
        }

        internal void AddChild(DataItem o)
        {
            children.Add(o);
        }

        internal string DataName
        {
            get { return dataName; }
            set { dataName = value; }
        }

        internal DataItem.eDataType GetDataType()
        {
            return this.dataType;
        }

        internal void SetDataType(DataItem.eDataType value)
        {
            this.dataType = value;
        }

        internal bool Fixed
        {
            get { return isFixed; }
            set { isFixed = value; }
        }

        internal int GetDefineLength()
        {
            return this.defineLength;
        }

        /// <summary>
        /// Fixed with defined length 0 and 3 children gives 3; fixed with defined length 4 gives 4;
        /// not fixed with stored length 7 gives 7.
        /// </summary>
        internal int Length
        {
            get
            {
                if (isFixed)
                {
                    if (defineLength == 0)
                        return children.Count;
                    else
                        return defineLength;
                }
                else
                    return length;
            }
        }

        internal int GetLength()
        {
            return this.length;
        }

        internal void SetLength(int value)
        {
            this.length = value;
        }

    }
}
