/*
 * Builds a message's data block from the message object's own properties, and clones and disposes
 * messages. CreateMessage resets the DataBlock buffers, then createData walks the DataBlock's
 * dataItem definition tree. For each child it reads the property of the same name by reflection
 * and passes it to a type-specific CreateData_ method, which calls DataBlock.WriteItem. List
 * children recurse, so the object's property tree must mirror the definition tree, and null arrays
 * and strings met on the way are replaced and written back onto the object. After a successful
 * build the header is timestamped, and XmlData wraps the header report and the data block's XML
 * text in a Message element.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace WELVOBEX.Framework.BasisSECSDriver.Data
{
    /// <summary>
    /// Reflection in createData looks properties up on the object's run-time type, so properties
    /// declared on a derived class are found along with those here, but GetProperty(string) finds
    /// only public ones.
    /// </summary>
    public class SECSMessage :IDisposable
    {
        public enum eMessageType
        {
            DefineMessage = 0,
            InvalidMessage,
            UnKnownMessage,
            UnrecognizedDeviceID,
            UnrecognizedStream,
            UnrecognizedFunction
        }

        /// <summary>
        /// Set by the constructor that takes an engine or by SetEngineConfig; the parameterless
        /// constructor and Clone leave it null.
        /// </summary>
        Config mConfig;

        /// <summary>
        /// Header and DataBlock are public fields that Dispose sets to null; after disposal
        /// CreateMessage, Clone and XmlData throw NullReferenceException when they reach them.
        /// </summary>
        public Struct.Header Header;
        public Struct.DataBlock DataBlock;

        /// <summary>
        /// The engine a generated message sends and replies through; its constructor sets it.
        /// </summary>
        protected Engine mEngine;

        /// <summary>
        /// Starts as DefineMessage, value 0; no method in this class assigns it, and Clone leaves
        /// the copy at this default whatever the source holds.
        /// </summary>
        public eMessageType MessageType =
            eMessageType.DefineMessage;

        internal Config GetEngineConfig()
        {
            return mConfig;
        }

        /// <summary>
        /// The engine-taking constructor stores the engine's configuration through this setter.
        /// </summary>
        internal void SetEngineConfig(Config value)
        {
            mConfig = value;
        }

        public SECSMessage() { }

        /// <summary>
        /// Reads only the Config reference from the engine; a null pEngine throws
        /// NullReferenceException before anything is stored.
        /// </summary>
        public SECSMessage(ref Engine pEngine) 
        {
            SetEngineConfig(pEngine.Config);
        }

        /// <summary>
        /// The finalizer calls the same virtual Dispose, so an override in a derived class also
        /// runs on finalization.
        /// </summary>
        ~SECSMessage()
        {
            Dispose();
        }

        /// <summary>
        /// The buffers are reset before the reference is dropped; a second call finds DataBlock
        /// null, skips the reset and only nulls Header again.
        /// </summary>
        public virtual void Dispose()
        {
            Header = null;
            if (DataBlock!=null) DataBlock.ResetBuffers();
            DataBlock = null;
        }

        /// <summary>
        /// input obj->one depth
        /// </summary>
        /// <param name="o"></param>
        /// <param name="obj"></param>
        private void createData(ref SECSMessage o, object obj, Struct.DataEntity.DataItem dataItem)
        {
            // o is the message whose DataBlock receives the writes, obj supplies the values and
            // dataItem is the definition whose children are visited; CreateMessage starts with the
            // same message as both o and obj.
            int vLength = 0;
            object objManaged = null;
            object o1 = null;
            
            // Visits dataItem.Length children in order. When obj is an array, child i reads from
            // element i; otherwise every child reads from obj itself. The cast to object[] needs
            // an array whose element type is a reference type.
            for (int i = 0; i < dataItem.Length; i++)
            {
                if (obj.GetType().ToString().EndsWith("[]")) o1 = ((object[])obj)[i];
                else o1 = obj;
                // The child's declared type picks the writer; a type not listed in this switch
                // writes nothing for that child.
                switch (dataItem.GetChildren()[i].GetDataType())
                {
                    case Struct.DataEntity.DataItem.eDataType.List:
                        try
                        {
                            // A name with no matching public property gives a null p, and GetValue
                            // then throws NullReferenceException; a null property value throws the
                            // same way on the GetType call below.
                            System.Reflection.PropertyInfo p = o1.GetType().GetProperty(dataItem.GetChildren()[i].DataName);
                            objManaged = p.GetValue(o1, null);

                            // An array value gives its element count, so a property holding three
                            // records yields 3; any other value keeps the child's defined Length.
                            if (objManaged.GetType().ToString().EndsWith("[]")) vLength = ((object[])objManaged).Length;
                            else vLength = dataItem.GetChildren()[i].Length;

                            // A fixed list always uses its defined Length. A non-fixed one stores
                            // the run-time count into the child definition through SetLength
                            // before the recursive call walks that child.
                            if (dataItem.GetChildren()[i].Fixed) vLength = dataItem.GetChildren()[i].Length;
                            else dataItem.GetChildren()[i].SetLength(vLength);

                            // Opens the list with its item count and no value before any child is
                            // written, so writes follow the tree depth-first: opening entry,
                            // children, then the closing entry.
                            o.DataBlock.WriteItem(dataItem.GetChildren()[i].DataName, Struct.DataEntity.DataItem.eDataType.List, vLength, (dataItem.GetChildren()[i].Fixed), null);
                            createData(ref o, objManaged, dataItem.GetChildren()[i]);
                            // A second List write follows the children only when the list had
                            // items; a list of length 0 gets just the opening write.
                            if (vLength > 0) o.DataBlock.WriteItem(dataItem.GetChildren()[i].DataName, Struct.DataEntity.DataItem.eDataType.List, -1/*크기는 의미없다.*/, dataItem.GetChildren()[i].Fixed, null);
                        }
                        catch (Exception ex)
                        {
                            // Each case rethrows what it catches, so one failed lookup or cast
                            // ends the whole build and reaches CreateMessage's caller with the
                            // buffers partly written.
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.Ascii:
                        try
                        {
                            // Scalar-typed children read from o1, the current element or object,
                            // not from objManaged, and write into the message's DataBlock.
                            this.CreateData_Ascii(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.Bool:
                        try
                        {
                            this.CreateData_Bool(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.Binary:
                        try
                        {
                            this.CreateData_Binary(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.I1:
                        try
                        {
                            this.CreateData_I1(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.I2:
                        try
                        {
                            this.CreateData_I2(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.I4:
                        try
                        {
                            this.CreateData_I4(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.I8:
                        try
                        {
                            this.CreateData_I8(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.U1:
                        try
                        {
                            this.CreateData_U1(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.U2:
                        try
                        {
                            this.CreateData_U2(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.U4:
                        try
                        {
                            this.CreateData_U4(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.U8:
                        try
                        {
                            this.CreateData_U8(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.F4:
                        try
                        {
                            this.CreateData_F4(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    case Struct.DataEntity.DataItem.eDataType.F8:
                        try
                        {
                            this.CreateData_F8(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                    // The wire type of an Any child is decided at run time by a companion property
                    // on o1; see CreateData_Any.
                    case Struct.DataEntity.DataItem.eDataType.Any:
                        try
                        {
                            this.CreateData_Any(ref o.DataBlock, o1, dataItem.GetChildren()[i].DataName, dataItem.GetChildren()[i].Length, dataItem.GetChildren()[i].Fixed);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The Length and Fixed values of the Any definition pass unchanged to whichever writer is
        /// chosen.
        /// </summary>
        private void CreateData_Any(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            // The wire type is chosen at run time from a companion property named DataName +
            // "_Type". For a child named F_ANY, that is F_ANY_Type, which must hold an eDataType
            // value.
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName + "_Type");
            // If the companion property is missing, p is null and GetValue throws
            // NullReferenceException; its value must cast to eDataType.
            Struct.DataEntity.DataItem.eDataType vType =
                (Struct.DataEntity.DataItem.eDataType)p.GetValue(obj, null);
            
            // Ascii, Bool, Binary, the integer types, F4 and F8 are dispatched. For List or Any,
            // nothing is written for this item.
            switch (vType)
            {
                case Struct.DataEntity.DataItem.eDataType.Ascii:
                    this.CreateData_Ascii(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.Bool:
                    this.CreateData_Bool(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.Binary:
                    this.CreateData_Binary(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.I1:
                    this.CreateData_I1(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.I2:
                    this.CreateData_I2(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.I4:
                    this.CreateData_I4(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.I8:
                    this.CreateData_I8(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.U1:
                    this.CreateData_U1(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.U2:
                    this.CreateData_U2(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.U4:
                    this.CreateData_U4(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.U8:
                    this.CreateData_U8(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.F4:
                    this.CreateData_F4(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
                case Struct.DataEntity.DataItem.eDataType.F8:
                    this.CreateData_F8(ref o, obj, vPropertyName, vLength, vIsFixed);
                    break;
            }
            p = null;
        }

        /// <summary>
        /// The null replacement runs before the fixed or non-fixed choice, so unlike the array
        /// writers, the fixed branch also never passes a null string to WriteItem.
        /// </summary>
        private void CreateData_Ascii(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);
            string vItem = (string)p.GetValue(obj, null);
            // As with the arrays of the other types, a null string is replaced by an empty one,
            // which is stored back on the source object.
            if (vItem == null)
            {
                p.SetValue(obj, string.Empty, null);
                vItem = (string)p.GetValue(obj, null);
            }

            // Non-fixed text takes its length from the byte count in Encoding.Default, the system
            // ANSI code page. "ABC" gives 3, but multi-byte characters count as more than one.
            // Fixed text uses the defined length instead.
            if (vIsFixed == false) o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Ascii, System.Text.Encoding.Default.GetByteCount(vItem), vIsFixed, vItem);
            else o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Ascii, vLength, vIsFixed, vItem);

            p = null;
        }

        /// <summary>
        /// For Multi, vItem must be bool[]
        /// </summary>
        /// <param name="o"></param>
        /// <param name="obj"></param>
        /// <param name="vPropertyName"></param>
        /// <param name="vLength"></param>
        private void CreateData_Bool(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            // Non-fixed values must be bool[], and the written length is the array's own Length,
            // not vLength. A null array becomes new bool[vLength], all false, and is stored on the
            // object, so a defined Length of 4 writes four false values.
            if (vIsFixed == false)
            {
                bool[] vItem = (bool[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new bool[vLength], null);
                    vItem = (bool[])p.GetValue(obj, null);
                }

                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Bool, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                // The fixed branch neither casts nor substitutes: the raw value, null included,
                // goes to WriteItem with the defined vLength even when the array is shorter or
                // longer.
                object vItem = p.GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Bool, vLength, vIsFixed, vItem);
            }

            p = null;
        }

        /// <summary>
        /// Binary and U1 both read byte[]; only the type tag passed to WriteItem differs between
        /// them.
        /// </summary>
        private void CreateData_Binary(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);
            
            if (vIsFixed == false)
            {
                byte[] vItem = (byte[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new byte[vLength], null);
                    vItem = (byte[])p.GetValue(obj, null);
                }
                // The count comes from the array, so a byte[6] is written with length 6 whatever
                // the definition says.
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Binary, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.Binary, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for float[]: a null value with defined Length 2 becomes {0f, 0f}, is stored
        /// back and is written with length 2, while a float[5] is written with length 5.
        /// </summary>
        private void CreateData_F4(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                float[] vItem = (float[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new float[vLength], null);
                    vItem = (float[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.F4, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.F4, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for double[]; a null value is replaced by a zero-filled array of vLength
        /// elements and stored back on the object.
        /// </summary>
        private void CreateData_F8(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                double[] vItem = (double[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new double[vLength], null);
                    vItem = (double[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.F8, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.F8, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for sbyte[]; the property must be declared as sbyte[] for the non-fixed
        /// cast to succeed.
        /// </summary>
        private void CreateData_I1(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                sbyte[] vItem = (sbyte[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new sbyte[vLength], null);
                    vItem = (sbyte[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I1, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I1, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for short[]; a null value becomes a zero-filled short[vLength] on the
        /// source object.
        /// </summary>
        private void CreateData_I2(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                short[] vItem = (short[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new short[vLength], null);
                    vItem = (short[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I2, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {

                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I2, vLength, vIsFixed, vItem);
            }
            p = null;
        }


        /// <summary>
        /// Same pattern for int[]: non-fixed int[3] writes length 3, while fixed with defined
        /// Length 1 passes length 1 together with the whole int[3] to WriteItem.
        /// </summary>
        private void CreateData_I4(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                int[] vItem = (int[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new int[vLength], null);
                    vItem = (int[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I4, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I4, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for long[]; only the non-fixed branch casts, so a fixed property may hold
        /// any value WriteItem accepts.
        /// </summary>
        private void CreateData_I8(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                long[] vItem = (long[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new long[vLength], null);
                    vItem = (long[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I8, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.I8, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern as Binary, reading byte[] but tagging the item U1.
        /// </summary>
        private void CreateData_U1(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                byte[] vItem = (byte[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new byte[vLength], null);
                    vItem = (byte[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U1, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U1, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for ushort[]; a null value becomes a zero-filled ushort[vLength] stored on
        /// the object.
        /// </summary>
        private void CreateData_U2(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                ushort[] vItem = (ushort[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new ushort[vLength], null);
                    vItem = (ushort[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U2, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {

                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U2, vLength, vIsFixed, vItem);
            }
            p = null;
        }


        /// <summary>
        /// Same pattern for uint[]; the non-fixed length is taken from the array after any null
        /// replacement.
        /// </summary>
        private void CreateData_U4(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                uint[] vItem = (uint[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new uint[vLength], null);
                    vItem = (uint[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U4, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U4, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Same pattern for ulong[]; with vLength 0 a null value becomes an empty array and is
        /// written with length 0.
        /// </summary>
        private void CreateData_U8(ref Struct.DataBlock o, object obj, string vPropertyName, int vLength, bool vIsFixed)
        {
            System.Reflection.PropertyInfo p = obj.GetType().GetProperty(vPropertyName);

            if (vIsFixed == false)
            {
                ulong[] vItem = (ulong[])p.GetValue(obj, null);
                if (vItem == null)
                {
                    p.SetValue(obj, new ulong[vLength], null);
                    vItem = (ulong[])p.GetValue(obj, null);
                }
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U8, vItem.Length, vIsFixed, vItem);
                vItem = null;
            }
            else
            {
                object vItem = obj.GetType().GetProperty(vPropertyName).GetValue(obj, null);
                o.WriteItem(vPropertyName, Struct.DataEntity.DataItem.eDataType.U8, vLength, vIsFixed, vItem);
            }
            p = null;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public SECSMessage Clone()
        {
            // Built with the parameterless constructor, so the copy has no engine configuration;
            // only Header and DataBlock are carried over, through their own Clone methods, and a
            // null Header or DataBlock throws NullReferenceException.
            SECSMessage clone = new SECSMessage();

            clone.Header = Header.Clone();
            clone.DataBlock = DataBlock.Clone();
                
            return clone;
        }

        /// <summary>
        /// Cloning 1. Serializing , Return T obj.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public T Clone<T>(T source)
        {
            // Uses nothing from this instance: source is written with DataContractSerializer to
            // memory and read back, so the result is a new object graph rebuilt from the
            // serialized form.
            try
            {
                // The check uses the static type T; when IsSerializable is false,
                // ArgumentException is thrown before source is examined, so even a null source
                // fails.
                if (!typeof(T).IsSerializable)
                {
                    throw new ArgumentException("The type must be serializable.", "source");
                }
                if (Object.ReferenceEquals(source, null))
                {
                    return default(T);
                }
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                Stream stream = new MemoryStream();
                // The using block disposes the MemoryStream after ReadObject has produced the
                // return value.
                using (stream)
                {
                    serializer.WriteObject(stream, source);
                    // WriteObject leaves the position at the end of the stream; rewinding lets
                    // ReadObject parse from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    return (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// Create Message 2.
        /// </summary>
        public void CreateMessage(SECSMessage pMsg)
        {
            // Resets the buffers before writing, so each call builds the data from the start; a
            // null DataBlock skips this and throws on the next step.
            if (pMsg.DataBlock != null) pMsg.DataBlock.ResetBuffers();
            try
            {
                // pMsg is both the target and the value source, starting at the root definition
                // DataBlock.dataItem; the method works on pMsg, not this, so a call such as
                // msg.CreateMessage(msg) builds msg itself.
                createData(ref pMsg, pMsg, pMsg.DataBlock.dataItem);
                // The timestamp is set only after every item is written; a failure leaves the
                // earlier timestamp in place.
                pMsg.Header.SetTimestamp(DateTime.Now);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Xml Data가 필요한 경우 사용
        /// </summary>
        public string XmlData
        {
            get 
            {
                // GetXmlText is called twice; a null or empty text drops the DataBlock element
                // entirely.
                if (DataBlock.GetXmlText() != null && DataBlock.GetXmlText().Length > 0)
                {
                    // With header report H and data text D the result is
                    // "<Message>\nH\n<DataBlock>D</DataBlock>\n</Message>".
                    return "<Message>\n" + Header.FormatReport() +
                           "\n<DataBlock>" + DataBlock.GetXmlText() + "</DataBlock>\n</Message>";
                }
                else
                {
                    // Without data text the result is "<Message>\nH</Message>", with no newline
                    // before the closing tag; a null Header or DataBlock throws before either
                    // branch.
                    return "<Message>\n" + Header.FormatReport() + "</Message>";
                }
            }
        }
    }
}
