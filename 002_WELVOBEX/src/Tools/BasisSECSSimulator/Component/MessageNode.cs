using System;
using System.Windows.Forms;

namespace WELVOBEX.Tools.BasisSECSSimulator.Component
{
    /// <summary>
    /// Node of the message library tree: the library root, a transaction, a header (one message)
    /// or a data item. Its text is rebuilt from its fields whenever one of them changes.
    /// </summary>
    public class MessageNode : TreeNode
    {
        public enum eType { eTopRoot, eTransaction, eHeader, eDataItem }

        #region Item types

        public const string ITEM_TYPE_LIST = "fDataItem";
        public const string ITEM_TYPE_ASCII = "A";
        public const string ITEM_TYPE_BINARY = "B";
        public const string ITEM_TYPE_BOOLEAN = "Boolean";
        public const string ITEM_TYPE_INT1 = "I1";
        public const string ITEM_TYPE_INT2 = "I2";
        public const string ITEM_TYPE_INT4 = "I4";
        public const string ITEM_TYPE_INT8 = "I8";
        public const string ITEM_TYPE_UINT1 = "U1";
        public const string ITEM_TYPE_UINT2 = "U2";
        public const string ITEM_TYPE_UINT4 = "U4";
        public const string ITEM_TYPE_UINT8 = "U8";
        public const string ITEM_TYPE_FLOAT4 = "Float";
        public const string ITEM_TYPE_FLOAT8 = "D";

        #endregion

        #region Directions

        /// <summary>
        /// Sent by the equipment, received by the host.
        /// </summary>
        public const string DIR_EQ_TO_HOST = "HOST<-";
        /// <summary>
        /// Sent by the host, received by the equipment.
        /// </summary>
        public const string DIR_HOST_TO_EQ = "EQP<-";
        public const string BIDARROW = "Both";

        #endregion

        private eType mType = eType.eDataItem;
        private string mItemName = string.Empty;
        private string mItemType = string.Empty;
        private string mStream = "0";
        private string mFunction = "0";
        private string mDirection = BIDARROW;
        private string mDescription = string.Empty;
        private string mValue = string.Empty;
        private int mLength;
        /// <summary>
        /// An item made in the editor keeps the value and length given to it, so it is fixed; only
        /// a library can declare an item variable.
        /// </summary>
        private bool mFixed = true;

        public eType Type { get { return mType; } set { mType = value; UpdateText(); } }
        public string ItemName { get { return mItemName; } set { mItemName = value; UpdateText(); } }
        public string ItemType { get { return mItemType; } set { mItemType = value; UpdateText(); } }
        public string Stream { get { return mStream; } set { mStream = value; UpdateText(); } }
        public string Function { get { return mFunction; } set { mFunction = value; UpdateText(); } }
        public string Direction { get { return mDirection; } set { mDirection = value; UpdateText(); } }
        public string Description { get { return mDescription; } set { mDescription = value; UpdateText(); } }
        public string Value { get { return mValue; } set { mValue = value; UpdateText(); } }
        public int Length { get { return mLength; } set { mLength = value; UpdateText(); } }
        public bool Fixed { get { return mFixed; } set { mFixed = value; } }

        /// <summary>
        /// Copies the node with its fields and, through the base class, its children.
        /// </summary>
        public override object Clone()
        {
            MessageNode o = (MessageNode)base.Clone();
            o.mType = mType;
            o.mItemName = mItemName;
            o.mItemType = mItemType;
            o.mStream = mStream;
            o.mFunction = mFunction;
            o.mDirection = mDirection;
            o.mDescription = mDescription;
            o.mValue = mValue;
            o.mLength = mLength;
            o.mFixed = mFixed;
            o.UpdateText();
            return o;
        }

        private void UpdateText()
        {
            switch (mType)
            {
                case eType.eHeader:
                    Text = "S" + mStream + "F" + mFunction + " " + mDirection + " " + mItemName;
                    break;
                case eType.eDataItem:
                    Text = (mItemType == ITEM_TYPE_LIST ? "L" : mItemType) + "[" + mLength + "] " + mItemName
                        + (mItemType == ITEM_TYPE_LIST ? string.Empty : " '" + mValue + "'");
                    break;
                default:
                    Text = mItemName;
                    break;
            }
        }
    }
}
