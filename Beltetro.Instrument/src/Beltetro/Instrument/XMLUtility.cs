/*
 * Saves and loads lists of ProtocolSerializable in two formats: an XML document through
 * XmlSerializer, and a line-based text format that reflection writes and a hand-written parser
 * reads. The text writer emits a header per protocol and then one "Type~Name=Value" line per
 * scalar. Collections are wrapped in "Name:START" and "Name:END" markers, and wells are nested as
 * WellDetails blocks. ReadDataFile walks those lines as a state machine. It tracks the current
 * protocol, well, block name and last type, and hands each value line to one of the setter
 * helpers. Because list values are buffered until their END marker, the reader depends on the
 * writer's line order: header, then START, then values, then END.
 */
namespace Beltetro.Instrument
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Holds no static fields, so every call works only on its arguments and locals and calls can
    /// come in any order.
    /// </summary>
    public static class XMLUtility
    {
        /// <summary>
        /// Writes the whole list as one XML document, and FileMode.Create empties any existing file
        /// as soon as the stream opens.
        /// </summary>
        public static void SerializeData(string filename, List<ProtocolSerializable> obj)
        {         
            Stream fs = null;
            try
            {

                fs = new FileStream(filename, FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(typeof(List<ProtocolSerializable>));
                serializer.Serialize(fs, obj);
            }
            catch (Exception exp)
            {
                // Failures are logged under the Instrument type's logger and then rethrown with
                // throw;, so the caller receives the original exception with its stack.
                log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument)); 
                if (log.IsErrorEnabled)
                    log.Error("Data Serialization", exp);
                throw;
            }
            finally
            {
                // fs is still null when the FileStream constructor itself threw, and in that case
                // the close is skipped.
                if (fs != null)
                    fs.Close();
            }
        }
        
        /// <summary>
        /// Reads an XML file and replaces the caller's reference with a newly created list; because
        /// the assignment is the last step in the try, obj keeps its old value if opening or
        /// deserializing throws.
        /// </summary>
        public static void DeserializeData(string filename, ref List<ProtocolSerializable> obj)
        {
            Stream fs = null;
            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(List<ProtocolSerializable>));
                obj = (List<ProtocolSerializable>)serializer.Deserialize(fs);
            }
            catch (Exception exp)
            {
                log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument));
                if (log.IsErrorEnabled)
                    log.Error("Data Deserialization", exp);
                throw;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Appends a default ProtocolSerializable and returns its index, which is always the last
        /// position; with two entries already in the list, the new one sits at index 2.
        /// </summary>
        private static int AddProtocolSerializableObject(ref List<ProtocolSerializable> obj)
        {            
            ProtocolSerializable prot = new ProtocolSerializable();
            obj.Add(prot);
            return obj.Count - 1;          
        }

        /// <summary>
        /// Parses the text format produced by WriteDataFile and appends one protocol per header
        /// line to obj without clearing the list, so existing entries stay in front of the loaded
        /// ones.
        /// </summary>
        public static void ReadDataFile(string filename, ref List<ProtocolSerializable> obj)
        {
            try
            {
                using (StreamReader objReader = new StreamReader(filename))
                {
                    string inputLine;
                    // Index in obj of the protocol being filled; it stays 0 until the first
                    // header, so value lines before any header are applied to obj[0].
                    int protCount = 0;
                    // Counts value lines inside the open START/END block and serves as the element
                    // index for SetPredefinedPropertyValue; it is reset at every END.
                    int arrIndex = 0;
                    // WellList position of the well being filled; it is reset to 0 at each header
                    // and advanced at each WellDetails:END, so it always equals the slot the next
                    // WellDetails:START appends to.
                    int wellListIndex = 0;
                    // currentProperty names the open top-level block (or "WellDetails" while
                    // inside a well), currentCollection names a block opened inside a well, type
                    // holds the type field of the latest value line, and inputBlock records a
                    // START still waiting for its END.
                    string currentProperty = "";
                    string currentCollection = "";
                    string type = "";
                    bool inputBlock = false;

                    // Buffers the values of list-typed lines until the block's END line passes
                    // them to AddCollectionToProperty.
                    ArrayList tempArray = new ArrayList();

                    WellDetails well_t = new WellDetails();

                    while ((inputLine = objReader.ReadLine()) != null)
                    {
                        // Splitting on both separators turns "System.Int32~Volume=5" into type,
                        // name and value, while marker lines contain neither and give one field; a
                        // value containing '=' or '~' gives more than three fields and falls to
                        // the default case, as does the "====" separator line.
                        string[] parsed = inputLine.Split(new char[] { '=', '~' });

                        switch(parsed.Length)
                        {
                            case 1:
                                {
                                    // Only the "<<Protocol" prefix is checked, so the number and
                                    // timestamp in the header do not matter; each header starts a
                                    // new protocol and restarts well numbering.
                                    if (parsed[0].Length >= 10 && parsed[0].Substring(0, 10) == "<<Protocol")
                                    {
                                        wellListIndex = 0;
                                        protCount = AddProtocolSerializableObject(ref obj);
                                    }
                                    else if (parsed[0].Length >= 6 && parsed[0].EndsWith(":START"))
                                    {
                                        // Inside a well, a START opens one of the well's own
                                        // collections and leaves currentProperty as WellDetails.
                                        if (currentProperty == "WellDetails")
                                        {
                                            currentCollection = parsed[0].Substring(0, parsed[0].IndexOf(':'));
                                        }
                                        else
                                        {
                                            // The block name is the text before the first colon,
                                            // so "ResultsList:3:START" yields ResultsList.
                                            currentProperty = parsed[0].Substring(0, parsed[0].IndexOf(':'));
                                            
                                            if (currentProperty == "WellDetails")
                                            {
                                                // Each WellDetails:START appends a new well to the
                                                // current protocol, and the well's value lines then
                                                // go to WellList[wellListIndex].
                                                well_t = new WellDetails();
                                                obj[protCount].WellList.Add(well_t);
                                            }
                                        }
                                        inputBlock = true;
                                    }
                                    else if (parsed[0].Length >= 4 && parsed[0].EndsWith(":END"))
                                    {
                                        // Closing a well clears both names and moves wellListIndex
                                        // to the slot of the next well.
                                        if (parsed[0].Length >= 11 && parsed[0].Substring(0, parsed[0].IndexOf(':')) == "WellDetails")
                                        {
                                            currentProperty = "";
                                            currentCollection = "";
                                            wellListIndex++;
                                        }
                                        else if (currentProperty == "WellDetails")
                                        {
                                            // Closing a collection inside a well stores the
                                            // buffered list values on the current well;
                                            // currentProperty stays WellDetails, so the well's
                                            // later scalar lines still reach it.
                                            if (type.Trim() == "System.Collections.ArrayList" && tempArray.Count > 0)
                                            {
                                                AddCollectionToProperty(ref obj, protCount, currentCollection, tempArray, wellListIndex);                                            
                                            }
                                            currentCollection = "";
                                        }
                                        else
                                        {
                                            // Closing a top-level block stores the buffered list
                                            // values on the protocol; blocks of other types have
                                            // already been written element by element as their
                                            // lines arrived.
                                            if (type.Trim() == "System.Collections.ArrayList" && tempArray.Count > 0)
                                            {
                                                AddCollectionToProperty(ref obj, protCount, currentProperty, tempArray, 0);                                            
                                            }
                                            currentProperty = "";                                        
                                        }
                                        
                                        // Every END resets the index, the block flag and the
                                        // buffer, so values never carry over into the next block.
                                        arrIndex = 0;
                                        inputBlock = false;
                                        tempArray.Clear();                                    
                                    }

                                    break;
                                }
                            case 3:
                                {
                                    // type keeps its leading tabs, so comparisons trim it; it also
                                    // persists after this line, which lets the END branch tell
                                    // whether the block held list values.
                                    type = parsed[0];
                                    // Outside a block, a value line is a scalar; it goes to the
                                    // current well when a well's inner collection has just closed
                                    // (that END cleared inputBlock but not currentProperty), and
                                    // otherwise it goes to the protocol.
                                    if (inputBlock)
                                    {                                       
                                        if (currentProperty.Trim() == "WellDetails")
                                        {
                                            if (type.Trim() == "System.Collections.ArrayList")
                                            {
                                                tempArray.Add(parsed[2]);
                                            }
                                            else
                                            {
                                                // Non-list lines inside a well are scalar well
                                                // properties; inputBlock is true for them because
                                                // WellDetails:START set it.
                                                SetWellDetailsPropertyValue(ref obj, protCount, parsed, wellListIndex);     
                                            }
                                        }
                                        else
                                        {
                                            // In a top-level block, lines whose type is not
                                            // ArrayList are written by position; for example,
                                            // "System.Boolean[]~Inject=True" then "...=False"
                                            // after Inject:START set Inject[0] and Inject[1].
                                            if (type.Trim() == "System.Collections.ArrayList")
                                            {
                                                tempArray.Add(parsed[2]);
                                            }
                                            else
                                            {
                                                SetPredefinedPropertyValue(ref obj, protCount, parsed, arrIndex);
                                            }
                                        }
                                        // Buffered list lines advance the index too, which keeps
                                        // the count equal to the number of value lines seen in the
                                        // block.
                                        arrIndex++;
                                    }
                                    else if (currentProperty.Trim() == "WellDetails")
                                        SetWellDetailsPropertyValue(ref obj, protCount, parsed, wellListIndex);
                                    else
                                        SetPropertyValue(ref obj, protCount, parsed);
                                    break;
                                }
                            default:
                                break;                        
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Appends src's elements to dest in order without clearing dest, so entries already in
        /// dest remain ahead of the copied ones.
        /// </summary>
        private static void CopyArray(ArrayList src, ArrayList dest)
        {
            for (int i = 0; i < src.Count; i++)
            {
                dest.Add(src[i]);
            }
        }

        /// <summary>
        /// Routes buffered values by block name: protocol-level lists receive them appended to
        /// their current contents, and well-level lists are first replaced with a new ArrayList;
        /// the values stay the strings read from the file, and unknown names are ignored.
        /// </summary>
        private static void AddCollectionToProperty(ref List<ProtocolSerializable> obj, int protocolNumber, string collectionName, ArrayList arr, int wellListIndex)
        {
            try
            {
                switch (collectionName)
                {
                    case "ResultsList":
                        CopyArray(arr, obj[protocolNumber].ResultsList); break;
                    case "RefIndexes":
                        CopyArray(arr, obj[protocolNumber].RefIndexes); break;
                    case "MultiplexProtocolList":
                        CopyArray(arr, obj[protocolNumber].MultiplexProtocolList); break;
                    case "StartTimes":
                        CopyArray(arr, obj[protocolNumber].StartTimes); break;
                    case "CFCoeff":
                        CopyArray(arr, obj[protocolNumber].CFCoeff); break;
                    case "R2Value":
                        CopyArray(arr, obj[protocolNumber].R2Value); break;
                    case "CFStdDev":
                        CopyArray(arr, obj[protocolNumber].CFStdDev); break;
                    case "DoseResponseGroupID":
                        CopyArray(arr, obj[protocolNumber].DoseResponseGroupID); break;
                    case "StartTime":
                        // Replacing the well's list first means the well ends up holding only the
                        // values read from this block.
                        obj[protocolNumber].WellList[wellListIndex].StartTime = new ArrayList();
                        CopyArray(arr, obj[protocolNumber].WellList[wellListIndex].StartTime); break;
                    case "Result":
                        obj[protocolNumber].WellList[wellListIndex].Result = new ArrayList();
                        CopyArray(arr, obj[protocolNumber].WellList[wellListIndex].Result); break;
                    case "OD":
                        obj[protocolNumber].WellList[wellListIndex].OD = new ArrayList();
                        CopyArray(arr, obj[protocolNumber].WellList[wellListIndex].OD); break;
                    case "AnalyzedValue":
                        obj[protocolNumber].WellList[wellListIndex].AnalyzedValue = new ArrayList();
                        CopyArray(arr, obj[protocolNumber].WellList[wellListIndex].AnalyzedValue); break;
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Looks up the public ProtocolSerializable property named in parsed[1] and converts
        /// parsed[2] according to the type name in parsed[0], so a line is applied only when its
        /// name matches a property of that class.
        /// </summary>
        private static void SetPropertyValue(ref List<ProtocolSerializable> obj, int protocolNumber, string[] parsed)
        {
            try
            {
                if (parsed.Length == 3)
                {
                    PropertyInfo item = typeof(ProtocolSerializable).GetProperty(parsed[1]);

                    // Properties without a setter are skipped without any error.
                    if (item.CanWrite)
                    {
                        switch (parsed[0].Trim())
                        {
                            case "System.String":
                                // Convert parses numbers and dates with the current culture, as
                                // does the writer's string concatenation, so a file reads back the
                                // same way only under a matching culture.
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToString(parsed[2]), null); break;
                            case "System.Single":
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToSingle(parsed[2]), null); break;
                            case "System.Int16":
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToInt16(parsed[2]), null); break;
                            case "System.DateTime":
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToDateTime(parsed[2]), null); break;
                            case "System.Int32":
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToInt32(parsed[2]), null); break;
                            case "System.Boolean":
                                item.SetValue((object)obj[protocolNumber], (object)Convert.ToBoolean(parsed[2]), null); break;
                            case "Beltetro.Instrument.FluorometerFP":
                                // Enum lines bypass item and assign the matching property
                                // directly; Enum.Parse here ignores case and also accepts a
                                // numeric string.
                                obj[protocolNumber].FluoroFilter = (FluorometerFP)(Enum.Parse(typeof(FluorometerFP), parsed[2], true));
                                break;
                            case "Beltetro.Instrument.AbsCalc":
                                obj[protocolNumber].AbsCalc = (AbsCalc)(Enum.Parse(typeof(AbsCalc), parsed[2], true));
                                break;
                            case "Beltetro.Instrument.OperationType":
                                obj[protocolNumber].Type = (OperationType)(Enum.Parse(typeof(OperationType), parsed[2], true));
                                break;
                            case "Beltetro.Instrument.ShakeIntensities":
                                obj[protocolNumber].ShakeIntensity = (ShakeIntensities)(Enum.Parse(typeof(ShakeIntensities), parsed[2], true));
                                break;
                            case "Beltetro.Instrument.ShakeTypes":
                                obj[protocolNumber].ShakeType = (ShakeTypes)(Enum.Parse(typeof(ShakeTypes), parsed[2], true));
                                break;
                            case "Beltetro.Instrument.ProtocolCat":
                                obj[protocolNumber].Category = (ProtocolCat)(Enum.Parse(typeof(ProtocolCat), parsed[2], true));
                                break;
                            // WellDetails-typed lines carry nothing to assign here; wells are
                            // restored through their own START/END blocks.
                            case "Beltetro.Instrument.WellDetails":
                                break;
                            default:
                                // Any other type receives the raw string, which SetValue accepts
                                // only for a property that can hold a string.
                                item.SetValue((object)obj[protocolNumber], (object)parsed[2], null); break;
                        }

                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }

        }

        /// <summary>
        /// Does the same as SetPropertyValue, but against the WellDetails at
        /// WellList[wellListIndex], which must already have been appended by a WellDetails:START.
        /// </summary>
        private static void SetWellDetailsPropertyValue(ref List<ProtocolSerializable> obj, int protocolNumber, string[] parsed, int wellListIndex)
        {
            try
            {
                if (parsed.Length == 3)
                {
                    PropertyInfo item = typeof(WellDetails).GetProperty(parsed[1]);

                    if (item.CanWrite)
                    {
                        switch (parsed[0].Trim())
                        {
                            case "System.String":
                                item.SetValue((object)obj[protocolNumber].WellList[wellListIndex], (object)Convert.ToString(parsed[2]), null); break;
                            case "System.Single":
                                item.SetValue((object)obj[protocolNumber].WellList[wellListIndex], (object)Convert.ToSingle(parsed[2]), null); break;
                            case "System.Int32":
                                item.SetValue((object)obj[protocolNumber].WellList[wellListIndex], (object)Convert.ToInt32(parsed[2]), null); break;
                            case "System.Boolean":
                                item.SetValue((object)obj[protocolNumber].WellList[wellListIndex], (object)Convert.ToBoolean(parsed[2]), null); break;
                            // SelectState comes from UIControls and is parsed ignoring case, like
                            // the protocol enums.
                            case "UIControls.SelectState":
                                obj[protocolNumber].WellList[wellListIndex].SelectState = (UIControls.SelectState)(Enum.Parse(typeof(UIControls.SelectState), parsed[2], true));
                                break;
                            default:
                                item.SetValue((object)obj[protocolNumber].WellList[wellListIndex], (object)parsed[2], null); break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Writes a single element of a positional property, using the block's running line count
        /// as the index; RefOnOff and the WaveLength fields keep the raw string, and names not
        /// listed are ignored.
        /// </summary>
        private static void SetPredefinedPropertyValue(ref List<ProtocolSerializable> obj, int protocolNumber, string[] parsed, int index)
        {
            try
            {
                switch (parsed[1])
                {
                    case "RefOnOff":
                        obj[protocolNumber].RefOnOff[index] = parsed[2]; break;
                    case "Inject":
                        obj[protocolNumber].Inject[index] = Convert.ToBoolean(parsed[2]); break;
                    case "Volume":
                        obj[protocolNumber].Volume[index] = Convert.ToInt32(parsed[2]); break;
                    case "DispSpeed":
                        obj[protocolNumber].DispSpeed[index] = Convert.ToInt32(parsed[2]); break;
                    case "Delay":
                        obj[protocolNumber].Delay[index] = Convert.ToSingle(parsed[2]); break;
                    case "Read":
                        obj[protocolNumber].Read[index] = Convert.ToBoolean(parsed[2]); break;
                    case "PostDelay":
                        obj[protocolNumber].PostDelay[index] = Convert.ToSingle(parsed[2]); break;
                    case "IntegrationTime":
                        obj[protocolNumber].IntegrationTime[index] = Convert.ToSingle(parsed[2]); break;
                    case "WaveLengthCount":
                        obj[protocolNumber].WaveLengthCount[index] = Convert.ToInt32(parsed[2]); break;
                    case "WaveLength1":
                        obj[protocolNumber].WaveLength1[index] = parsed[2]; break;
                    case "WaveLength2":
                        obj[protocolNumber].WaveLength2[index] = parsed[2]; break;
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Deletes any existing file and then writes each protocol in list order: a header, its
        /// properties, and a separator line.
        /// </summary>
        public static void WriteDataFile(string filename, List<ProtocolSerializable> obj)
        {
            try
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                using (StreamWriter objWriter = File.CreateText(filename))
                {
                    int j = 0;

                    foreach (ProtocolSerializable objProt in obj)
                    {
                        // Headers are numbered from 1 and stamped with the current local time; for
                        // example, the second protocol writes "<<Protocol2 " followed by the time
                        // and ">>".
                        objWriter.WriteLine("<<Protocol" + (j + 1) + " " + System.DateTime.Now + ">>");
                        PropertyInfo[] propInfoArray = objProt.GetType().GetProperties();
                        ParseProtocol(propInfoArray, objProt, objWriter);
                        // The separator splits into many empty fields when read, so ReadDataFile
                        // ignores it.
                        objWriter.WriteLine("====================================================");
                        j++;
                    }                            
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Writes every readable property of prot, recursing into each WellDetails element so that
        /// a well's properties appear between its own markers in the same "Type~Name=Value" form.
        /// </summary>
        private static void ParseProtocol(PropertyInfo[] propInfoArray, object prot, StreamWriter w)
        {
            try
            {
                ICollection objAttrCollection = null;

                WellDetails well_t = null;

                ArrayList objAttrCollection_Group = null;
                float[] objAttrCollection_Float = null;

                object obj = null;

                int j = 0;

                foreach (PropertyInfo objMemberInfo in propInfoArray)
                {
                    if (objMemberInfo.CanRead)
                    {
                        obj = objMemberInfo.GetValue(prot, null);
                        // Strings are not ICollection, so they take the scalar path at the end of
                        // the method.
                        if (obj is ICollection)
                        {
                            objAttrCollection = (ICollection)obj;
                            // WellList gets no START suffix, so the reader passes over this count
                            // line and follows each well's own START/END markers instead.
                            if (objMemberInfo.Name == "WellList")
                                w.WriteLine(objMemberInfo.Name + ":" + objAttrCollection.Count);
                            else
                                w.WriteLine(objMemberInfo.Name + ":" + objAttrCollection.Count + ":" + "START");

                            IEnumerator objMemberEnum = objAttrCollection.GetEnumerator();
                            while (objMemberEnum.MoveNext())
                            {
                                object p = objMemberEnum.Current;

                                if (p is WellDetails)
                                {
                                    well_t = (WellDetails)p;
                                    // j numbers wells within this call, giving
                                    // WellDetails:0:START, WellDetails:1:START and so on; the
                                    // reader uses only the text before the first colon.
                                    w.WriteLine(well_t.GetType().Name + ":" + j + ":" + "START");
                                    PropertyInfo[] subMemberArray_t = well_t.GetType().GetProperties();
                                    ParseProtocol(subMemberArray_t, well_t, w);
                                    w.WriteLine(well_t.GetType().Name + ":" + "END");
                                    j++;

                                } 
                                else if (p is ArrayList)
                                {
                                    // Elements that are lists are wrapped in ReadGroup markers
                                    // with one line per value.
                                    objAttrCollection_Group = (ArrayList)p;
                                    w.WriteLine("\t" + "ReadGroup:START");
                                    foreach (object objValue in objAttrCollection_Group)
                                        {
                                            // The type field is the outer property's type, for
                                            // example System.Collections.ArrayList, which is what
                                            // the reader checks to decide whether to buffer the
                                            // values.
                                            w.WriteLine("\t\t" + objMemberInfo.PropertyType.FullName + "~" + objMemberInfo.Name + "=" + objValue);
                                        }
                                    w.WriteLine("\t" + "ReadGroup:END");                                    
                                }
                                else if (p is float[])
                                {
                                    objAttrCollection_Float = (float[])p;
                                    w.WriteLine("\t" + "ReadGroup:START");
                                    foreach (float fValue in objAttrCollection_Float)
                                    {
                                        object objValue_t = fValue;
                                        w.WriteLine("\t\t" + objMemberInfo.PropertyType.FullName + "~" + objMemberInfo.Name + "=" + objValue_t);
                                    }
                                    w.WriteLine("\t" + "ReadGroup:END");      
                                }
                                else
                                {
                                    // Plain elements get one line each under the property's type,
                                    // for example "System.Boolean[]~Inject=True", which the reader
                                    // sets by position.
                                    w.WriteLine("\t" + objMemberInfo.PropertyType.FullName + "~" + objMemberInfo.Name + "=" + p);
                                }
                            }
                            // IEnumerator does not itself extend IDisposable, so the enumerator is
                            // disposed only when it implements it, as a foreach loop would do.
                            IDisposable disposable = objMemberEnum as IDisposable;
                            if (disposable != null)
                                disposable.Dispose();
                            w.WriteLine(objMemberInfo.Name + ":" + "END");
                        }
                        else
                        {
                            // A null value concatenates as an empty string, giving "Type~Name=",
                            // which still splits into three fields.
                            w.WriteLine(objMemberInfo.PropertyType.FullName + "~" + objMemberInfo.Name + "=" + obj);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
