/*
 * Holds the protocols loaded from XML data files and answers analysis and report queries about
 * them. It also builds live instrument readings into the wells of the current protocol.
 * ReadDataFile loads the file into pList, then PopulateProtocol copies each entry into
 * currprotocolSerobj and appends one MultiplexProtocol per run, so the multiplex list is indexed
 * by a global run number. Most getters take a position in pList plus a well label or group id,
 * scan that protocol's wells and return the first match or a neutral default. ResetRefValues
 * clears the absorbance reference slots so that AddDataPoint refills them first, converts later
 * points to OD and places each one in the wells in well-map order. Hex well-map strings are
 * decoded by one shared row and mask scheme into plate positions, counts and bit arrays.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using Modulus;
using log4net;

namespace Beltetro.Instrument
{
	/// <summary>
	/// The parent class for the protocol library. It basically deals with serialization and 
	/// deserialization of protocol file, and the read data file. For analysis module, it has necessary
	/// public methods to retrieve the data read that are then used to generate the graph and report.
	/// </summary>
	public class Protocol
	{
		//signed length protocol objects
		private ProtocolSerializable currprotocolSerobj;
		/// <summary>
		/// Snapshot that RejectChanges restores into currprotocolSerobj. ReadDataFile sets it to
		/// the very instance held in currprotocolSerobj, so after a read both fields share one
		/// object.
		/// </summary>
		private ProtocolSerializable origprotocolSerobj;
		/// <summary>
		/// Position in currprotocolSerobj.WellList that AddDataPoint fills next. It advances once a
		/// well has all its values and wraps to 0 after the last well when RunCount is above 1.
		/// </summary>
		private int _currentWellIndex;
		/// <summary>
		/// False while AddDataPoint is still routing absorbance points into the reference slots.
		/// AddRefValues sets it when the last slot for the wavelength count is filled, and
		/// ResetRefValues clears it.
		/// </summary>
		private bool _areAllAbsWavelengthsRead;
		/// <summary>
		/// Written by GetWellCount and GetWellData. When a protocol index is out of range,
		/// GetWellCount returns whatever this held from the previous call.
		/// </summary>
		private int wellCount;
		/// <summary>
		/// This field and the fields down to experimentNotes cache the last value their getter
		/// read. A getter given an out-of-range protocol index, or called with an empty pList,
		/// returns the cached value instead of a default.
		/// </summary>
		private int wellRepeats;
		private float temperature;
		private int time;
		private int numberOfWells;
		private int plateCols;
		private int plateRows;
		private string name;
		private string experimentNotes;
		private int protocolCount;
		/// <summary>
		/// Pending-save flag reported by Edited. It is set only through the Edited setter and
		/// cleared by WriteProtocolFile, WriteDataFile, ReadDataFile and ReadProtocolFile.
		/// </summary>
		private bool forceSave;

        /// <summary>
        /// Number of protocols in pList as of the last LoadProperties call. ReadDataFile and the
        /// other readers here do not refresh it.
        /// </summary>
        public int ProtocolCount
        {
            get { return protocolCount; }
            set { protocolCount = value; }
        }

		///<summary>Reads data file. If file is not read properly, return value is -1. This
		/// function is used for analysis module.<summary>
		public int ReadResultFile(string filename)
		{
			// 0 means the file loaded. -1 means deserialization or LoadProperties threw and the
			// user has already been shown the error.
			int ret = 0;
			try 
			{
				// Fills pList from the XML data file. LoadProperties then records the protocol
				// count, so ProtocolCount is refreshed only when loading succeeds.
				XMLUtility.DeserializeData(filename, ref pList);                
                LoadProperties();
			} 
			catch(Exception ex) 
			{
				// Failures are reported to the user here instead of being rethrown, so callers
				// only see the -1 result.
				System.Windows.Forms.MessageBox.Show("Error reading file\n" + ex.Message, 
					"Unable to read data file", MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Hand,
					System.Windows.Forms.MessageBoxDefaultButton.Button1);
				ret = -1;
			}
			return ret;
		}

        #region Getter methods

        /// <summary>
        /// Builds a short label from the first assigned well with this label: up to three
        /// characters of its sample group id, a dash, then up to three characters of its replicate
        /// group id. For example, ids "abcd" and "xy" give "abc-xy". Unassigned or missing wells
        /// give an empty string.
        /// </summary>
        public string GetIndividualWellSampleGroupId(int protocolId, string label)
        {
            string result = "";
            if (pList.Count > 0)
            {
                if (protocolId < pList.Count)
                {
                    for (int i = 0; i < pList[protocolId].WellList.Count; i++)
                    {
                        if (pList[protocolId].WellList[i].WellLabel == label && pList[protocolId].WellList[i].IsAssigned)
                        {
                            // Ids longer than two characters are cut to their first three. Shorter
                            // ids are kept whole.
                            result = ((pList[protocolId].WellList[i].SampleGroupId.Length > 2) ? pList[protocolId].WellList[i].SampleGroupId.Substring(0, 3) : pList[protocolId].WellList[i].SampleGroupId) + "-";
                            result += (pList[protocolId].WellList[i].StandardReplicateGroupId.Length > 2) ? pList[protocolId].WellList[i].StandardReplicateGroupId.Substring(0, 3) : pList[protocolId].WellList[i].StandardReplicateGroupId;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the EC50 stored on the first assigned well whose label matches. Returns 0 when
        /// no well matches or the protocol index is past the end of pList.
        /// </summary>
        public float GetIndividualWellEC50(int protocolId, string label)
        {
            float result = 0.0f;
            if (pList.Count > 0)
            {
                if (protocolId < pList.Count)
                {
                    for (int i = 0; i < pList[protocolId].WellList.Count; i++)
                    {
                        if (pList[protocolId].WellList[i].WellLabel == label && pList[protocolId].WellList[i].IsAssigned)
                        {
                            result = pList[protocolId].WellList[i].EC50Value;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetIndividualWellEC50, but returns the well's MaxMinDiff value.
        /// </summary>
        public float GetIndividualWellMaxMinDiff(int protocolId, string label)
        {
            float result = 0.0f;
            if (pList.Count > 0)
            {
                if (protocolId < pList.Count)
                {
                    for (int i = 0; i < pList[protocolId].WellList.Count; i++)
                    {
                        if (pList[protocolId].WellList[i].WellLabel == label && pList[protocolId].WellList[i].IsAssigned)
                        {
                            result = pList[protocolId].WellList[i].MaxMinDiff;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the per-label lookups, this matches on replicate group id and ignores IsAssigned.
        /// It returns the MaxMinDiff stored on the first well in that group and does no averaging
        /// itself.
        /// </summary>
        public float GetAvgMaxMinPerWell(int protocolId, string groupId)
        {
            float result = 0.0f;
            if (pList.Count > 0)
            {
                if (protocolId < pList.Count)
                {
                    if (pList[protocolId].WellList.Count > 0)
                    {
                        for (int i = 0; i < pList[protocolId].WellList.Count; i++)
                        {
                            if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
                            {
                                result = pList[protocolId].WellList[i].MaxMinDiff;
                                break;
                            }
                        }
                    }
                } 
            }
            return result;
        }
        /// <summary>
        /// Returns the replicate group id of the first well with this label, assigned or not, or an
        /// empty string.
        /// </summary>
        public string GetIndividualWellGroupId(int protocolId, string label)
        {
            string result = "";
            if (pList.Count > 0)
            {
                if (protocolId < pList.Count)
                {
                    for (int i = 0; i < pList[protocolId].WellList.Count; i++)
                    {
                        if (pList[protocolId].WellList[i].WellLabel == label)
                        {

                            result = pList[protocolId].WellList[i].StandardReplicateGroupId;
                            break;
                        }
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Reports the outlier flag of the first well with this label. A missing label or an
		/// out-of-range protocol reads as not an outlier.
		/// </summary>
		public bool IsOutlier(int protocolId, string label)
		{
			bool outlier = false;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					for(int i = 0; i < pList[protocolId].WellList.Count; i++)
					{
						if (pList[protocolId].WellList[i].WellLabel == label)
						{
							outlier = pList[protocolId].WellList[i].IsOutlier;
							break;
						}
					}
				}
			}
			return outlier;
		}

		/// <summary>
		/// Only the first well found in the group decides the answer. The loop stops at that well
		/// whether or not its state is unknown.
		/// </summary>
		public bool IsUnknown(int protocolId, string groupId)
		{
			bool isUnknown = false;
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					for(int i = 0; i < pList[protocolId].WellList.Count; i++)
					{
						if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
						{
							if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.unknown)
							{
								isUnknown = true;
							}
							break;
						}
					}
				}
			}
			return isUnknown;
		}

		/// <summary>
		/// True when the protocol is an absorbance, fluorescence or luminescence read and at least
		/// one of its wells is assigned. Any other step type, such as shaking or incubation, gives
		/// false.
		/// </summary>
		public bool ProtocolHasAnalysis(int protocolId)
		{
			bool hasAnalysis = false;
			string label = "";
			label = GetProtocolType(protocolId);
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					for(int i = 0; i < pList[protocolId].WellList.Count; i++)
					{
						if (label == "Absorbance" || label == "Fluorescence" || label == "Luminescence")
						{

							if (pList[protocolId].WellList[i].IsAssigned == true)
							{
								hasAnalysis = true;
								break;
							}
						}
					}
				}
			}
			return hasAnalysis;
		}

		/// <summary>
		/// Produces the concentration text for one well and read. The checks run in a fixed order:
		/// a reading at or above the saturation threshold gives "SAT", an analyzed value of -999
		/// gives "n/a", a standard well gives its ConcDil and an unknown well gives its analyzed
		/// value. Any other select state gives an empty string.
		/// </summary>
		public string GetIndividualWellConcentration(int protocolId, string label, int readNumber)
		{
			string conc = "";
			string type = "";
			double satValue = 0;
			double readValue= 0;
			type = GetProtocolType(protocolId);
			// The saturation thresholds are 1e8 for absorbance and fluorescence and 1e26 for
			// luminescence. GetWellData and GetIndividualWellData use the same limits.
			if (type == "Absorbance" || type == "Fluorescence")
			{
				satValue = 100000000;
			}
			else if(type == "Luminescence")
			{
				satValue = 1e26;
			}

			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					for(int i = 0; i < pList[protocolId].WellList.Count; i++)
					{
						if (pList[protocolId].WellList[i].WellLabel == label)
						{
							// Result and AnalyzedValue are indexed by readNumber, so the matching
							// well must already hold that many readings.
							readValue = Convert.ToDouble(pList[protocolId].WellList[i].Result[readNumber]);

							if (readValue >= satValue)
							{
								conc = "SAT";
								break;
							}
							else if (Convert.ToSingle(pList[protocolId].WellList[i].AnalyzedValue[readNumber]) == -999)
							{
								conc = "n/a";	
								break;
							}
							else if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.standard)
							{
								conc = pList[protocolId].WellList[i].ConcDil.ToString();
								break;
							}
							else if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.unknown)
							{
								conc = pList[protocolId].WellList[i].AnalyzedValue[readNumber].ToString();
								break;
							}
							// Reached for any other select state. Either way, the first label
							// match ends the search.
							break;
						}
					}
				}
			} 
			return conc;
		}


		///<summary>This fuction gets the well data of the given protocol.</summary>
		///<param name="noDups">true, if we want only distinct well data else false</param>
		///<param name="sampleGroupId">For getting group Ids by sample.</param>
		public string[] GetWellData(int protocolId, int readNumber, WellData wellData, bool noDups, string sampleGroupId)
		{
			int Index1 = 0;
			string result = "";
			string type = "";
			double tempOD = 0.00;

			type = GetProtocolType(protocolId);
			wellCount = GetWellCount(protocolId);
			string[] list = new string[wellCount];
			// An index past the end of pList returns the all-null array of the cached size.
			if (protocolId < pList.Count)
			{
				for(int i=0; i<pList[protocolId].WellList.Count; i++)
				{		
					switch(wellData)
					{
					case WellData.Label:
						// Labels are listed only for wells that hold a result for this read.
						if (pList[protocolId].WellList[i].Result.Count > readNumber)
						{
							list[Index1++] = pList[protocolId].WellList[i].WellLabel.ToString();
						}
						break;
					case WellData.Result:
						if(type == "Absorbance")
						{
							ArrayList odList = pList[protocolId].WellList[i].OD;
							bool processAsNormal = false;
							int resOnOffIndex = readNumber;
							// With two wavelengths, each well's OD list holds the first
							// wavelength's reads for every run in its first half and the second
							// wavelength's reads in its second half, which is how AddDataPoint
							// inserts them. Read numbers below RunCount pick from the first half;
							// higher ones are mapped into the second half.
							if( pList[protocolId].WaveLengthCount[0] == 2 )
							{
								// Cover all cases of off results for REF on off
								if( readNumber < pList[protocolId].RunCount )
								{
									if( odList.Count > (readNumber*2) )
									{
										processAsNormal = true;
									}
								}
								else
								{
									// Worked example with RunCount 2 and OD list [a1, a2, b1, b2]:
									// readNumber 3 gives resOnOffIndex 1, newResOnOffIndex 3 and
									// middle (4-1)/2 = 1, so the final index is 1 - 1 + 3 = 3,
									// which is b2. readNumber 2 gives index 2, which is b1.
									resOnOffIndex = readNumber - pList[protocolId].RunCount;
									int newResOnOffIndex = resOnOffIndex*2+1;
									if( odList.Count > newResOnOffIndex)
									{
										int middle = (odList.Count - 1)/2;
										resOnOffIndex = middle - resOnOffIndex + newResOnOffIndex;
										processAsNormal = true;
									}
								}
							}
							else
							{
								processAsNormal = pList[protocolId].WellList[i].OD.Count > readNumber;
							}

							// Wells without the requested OD value are skipped, so later wells
							// shift forward in the list.
							if( !processAsNormal )
								break;

							tempOD = Convert.ToDouble(pList[protocolId].WellList[i].OD[resOnOffIndex]);
							// OD values are checked against the same 1e8 saturation limit as
							// fluorescence results.
							result = tempOD >= 100000000 ? "SAT" : pList[protocolId].WellList[i].OD[resOnOffIndex].ToString();
							list[Index1++] = result;
						}
						else if(type == "Luminescence")
						{
							if (pList[protocolId].WellList[i].Result.Count > readNumber)
							{
								double tempLumi = 0.0;
								tempLumi = Convert.ToDouble(pList[protocolId].WellList[i].Result[readNumber]);
								result = tempLumi >= 1e26 ? "SAT" : pList[protocolId].WellList[i].Result[readNumber].ToString();
								list[Index1++] = result;
							}
						}
						else if(type == "Fluorescence")
						{
							if (pList[protocolId].WellList[i].Result.Count > readNumber)
							{
								double tempFluo = 0.0;
								tempFluo = Convert.ToDouble(pList[protocolId].WellList[i].Result[readNumber]);
								result = tempFluo >= 100000000 ? "SAT" : pList[protocolId].WellList[i].Result[readNumber].ToString();
								list[Index1++] = result;
							}
						}
						break;
					case WellData.Concentration:
						// Standards show their entered ConcDil, unknowns show their analyzed value
						// for this read and reference wells show the word Blank. Other states add
						// nothing.
						if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.standard)
						{
							list[Index1++] = pList[protocolId].WellList[i].ConcDil.ToString();
						}
						else if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.unknown)
						{
							if (pList[protocolId].WellList[i].AnalyzedValue.Count > readNumber)
							{
								list[Index1++] = pList[protocolId].WellList[i].AnalyzedValue[readNumber].ToString();
							}
						}
						else if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.reference)
						{
							list[Index1++] = "Blank";
						}
						break;

					case WellData.GroupId:
						if (noDups)
						{
							// VerifyGroupId scans the partly filled list, so only the first well
							// with each group id is kept.
							if (pList[protocolId].WellList[i].StandardReplicateGroupId != "" &&  VerifyGroupId(pList[protocolId].WellList[i].StandardReplicateGroupId, list))
							{
								list[Index1++] = pList[protocolId].WellList[i].StandardReplicateGroupId;
							}
						}
						else
						{
							result = (pList[protocolId].WellList[i].StandardReplicateGroupId.Length > 2) ? pList[protocolId].WellList[i].StandardReplicateGroupId.Substring(0, 3) : pList[protocolId].WellList[i].StandardReplicateGroupId;
							list[Index1++] = result;
						}
						break;
					case WellData.SampleGroupId:
						if (noDups)
						{
							if (pList[protocolId].WellList[i].SampleGroupId != "" && VerifyGroupId(pList[protocolId].WellList[i].SampleGroupId, list))
							{
								list[Index1++] = pList[protocolId].WellList[i].SampleGroupId;
							}
						}
						else
						{
							result = (pList[protocolId].WellList[i].SampleGroupId.Length > 2) ? pList[protocolId].WellList[i].SampleGroupId.Substring(0, 3) : pList[protocolId].WellList[i].SampleGroupId;
							list[Index1++] = result;
						}
						break;

					// Like GroupId, but limited to wells whose sample group id equals
					// sampleGroupId.
					case WellData.GroupIdForASample:
						if (noDups)
						{
							if (pList[protocolId].WellList[i].SampleGroupId == sampleGroupId && pList[protocolId].WellList[i].StandardReplicateGroupId != "" && VerifyGroupId(pList[protocolId].WellList[i].StandardReplicateGroupId, list))
							{
								list[Index1++] = pList[protocolId].WellList[i].StandardReplicateGroupId;
							}
						}
						else
						{
							if (pList[protocolId].WellList[i].SampleGroupId == sampleGroupId)
							{
								result = (pList[protocolId].WellList[i].StandardReplicateGroupId.Length > 2) ? pList[protocolId].WellList[i].StandardReplicateGroupId.Substring(0, 3) : pList[protocolId].WellList[i].StandardReplicateGroupId;
								list[Index1++] = result;
							}
						}

						break;
						
					default:
						break;
						
					}// End of switch

				}//end of for loop

				// Sorting compacts and orders the kept ids; SortArray handles the blank entry.
				if (noDups)
				{
					SortArray(list, false);
				}				
			}// end of protocolId

			// Applied to every kind, labels and group ids included: each dot in a non-empty entry
			// becomes the regional decimal separator.
			if (list != null && RegionalSettings.IsCommaSeperator)
			{
				for(int i = 0; i < list.Length; i++)
				{
					if (!string.IsNullOrEmpty(list[i]))
					{
						list[i] = list[i].Replace(".", RegionalSettings.DecimalSeperator);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// This private method verify the duplicates in the group Ids so that we will avoid duplication
		/// in the sampleGroupId and standardReplicateGroudId.
		/// </summary>
		/// <param name="groupId">GroupId to varify.</param>
		/// <param name="arr">Array which contains the group Ids.</param>
		/// <returns></returns>
		private bool VerifyGroupId(string groupId, string[] arr)
		{
			for(int i = 0; i < arr.Length; i++)
			{
				if (arr[i] != null && arr[i].Equals(groupId))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// This method will sort the array in Asending order.
		/// </summary>
		/// <param name="arr">Array to sort</param>
		/// <param name="isSubGroup">if array contains subgroups of the selectee item usally blank will be added at the end </param>
		private void SortArray(string[] arr, bool isSubGroup)
		{
			ArrayList arr1 = new ArrayList();
			bool hasBlank = false;
			foreach(string item in arr)
			{
				if (item != null)
				{
					arr1.Add(item);

					if (item == "blank")
					{
						hasBlank = true;
					}
				}
				
			}

			if (hasBlank && !isSubGroup)
			{
				arr1.Sort(new GroupComparer());
			}
			else
			{
				arr1.Sort();
			}

			int m = 0;
			foreach(string item in arr1)
			{
				arr[m++] = item;
			}

		}


		/// <summary>
		/// For each well and the based on the standardReplicateGroupId this method will return all the children
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId"> parent node group Id like blank, std</param>
		/// <param name="sampleGroupId">Sample Id </param>
		/// <returns></returns>
		public string[] GetWellSubGroup(int protocolId, string groupId, string sampleGroupId)
		{
			int Index1 = 0;
			wellCount = GetWellCount(protocolId);
			string[] list = new string[wellCount];
			if (protocolId < pList.Count)
			{
				for(int i=0; i<pList[protocolId].WellList.Count; i++)
				{	
					if (sampleGroupId != "") 
					{
						if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId && pList[protocolId].WellList[i].SampleGroupId == sampleGroupId)
						{
							list[Index1++] = pList[protocolId].WellList[i].WellLabel;
						}
					}
					else
					{
						if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
						{
							list[Index1++] = pList[protocolId].WellList[i].WellLabel;
						}
					}

				}//end of for loop

				SortArray(list, true);
			}// end of protocolId
		
			return list;
		}


		/// <summary>
		/// For a given group Id the respective sample Id will be retrived
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId"> standardReplicateGroupId</param>
		/// <returns>sampleGroupId for a given groupId</returns>
		public string GetSampleGroupId(int protocolId, string groupId)
		{
			string result = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{
								result = pList[protocolId].WellList[i].SampleGroupId;
								break;
							}
						}
					}
				}
				
			}
			return result;
		}

		/// <summary>
		/// For a given the sample Id based Group Id will be retrived
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId"> standardReplicateGroupId</param>
		/// <returns>sampleGroupId for a given groupId</returns>
		public string GetGroupId(int protocolId, string sampleGroupId)
		{
			string result = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].SampleGroupId == sampleGroupId)
							{
								result = pList[protocolId].WellList[i].StandardReplicateGroupId;
								break;
							}
						}
					}
				}
				
			}
			return result;
		}

		/// <summary>
		/// Gets the Units.
		/// </summary>
		public string GetUnits(int protocolId)
		{
			string units = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					units = pList[protocolId].Units;
				}
			}
			return units;
		}

		/// <summary>
		/// This property returns the r2Value.
		/// </summary>
		public string GetR2Value(int protocolId, int index)
		{
			string r2Value = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (index < pList[protocolId].r2Value.Count)
					{	
						r2Value = pList[protocolId].r2Value[index].ToString();
					}
				}
			}
			return r2Value.Replace(".", RegionalSettings.DecimalSeperator);
		}

		/// <summary>
		/// Text of the protocol's StartTimes entry at index, or empty when the index is beyond the
		/// list.
		/// </summary>
		public string GetProtocolStartTime(int protocolId, int index)
		{
			string startTime = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (index < pList[protocolId].StartTimes.Count)
					{	
						startTime = pList[protocolId].StartTimes[index].ToString();
					}
				}
			}
			return startTime;
		}


		/// <summary>
		/// Gets the Standard Error
		/// </summary>
		public string GetStdError(int protocolId, int index)
		{
			string error = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					if (index < pList[protocolId].CFStdDev.Count)
					{	
						error = pList[protocolId].CFStdDev[index].ToString();
					}
				}
			}
			return error.Replace(".", RegionalSettings.DecimalSeperator);
		}

		/// <summary>
		/// This overload looks up by position in DoseResponseGroupID instead of scanning wells.
		/// </summary>
		public string GetSampleGroupId(int protocolId, int index)
		{
			string sampleGroupId = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (index < pList[protocolId].DoseResponseGroupID.Count)
					{	
						sampleGroupId = pList[protocolId].DoseResponseGroupID[index].ToString();
					}
				}
			}
			return sampleGroupId;
		}


		/// <summary>
		/// Gets the Coeffs.
		/// </summary>
		public string GetCoeff(int protocolId, int index, int coeffNum)
		{ 
			string coeff = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (index == -1)
					{
						if (pList[protocolId].CFCoeff.Count > coeffNum)
						{
							// The type test on the last element tells the flat shape apart from
							// the nested one.
							Type type = pList[protocolId].CFCoeff[pList[protocolId].CFCoeff.Count - 1].GetType();
							if (type.ToString() == "System.Double")
							{
								coeff = pList[protocolId].CFCoeff[coeffNum].ToString();
							}
						}
					}
					else if (index >= 0)
					{
						if (pList[protocolId].CFCoeff.Count > 0)
						{
							if (index < pList[protocolId].CFCoeff.Count) 
							{
								ArrayList coeffList = new ArrayList();
								// Entries must be ArrayLists in this branch, or the cast throws
								// InvalidCastException.
								coeffList = (ArrayList)pList[protocolId].CFCoeff[index];
								if (coeffList.Count > coeffNum) 
								{
									coeff = coeffList[coeffNum].ToString();
								}
							}
						}
					}
				}
			}
			return coeff.Replace(".", RegionalSettings.DecimalSeperator);
		}

		/// <summary>
		/// Gets the number of Coeffs.
		/// </summary>
		public int GetCoeffCount(int protocolId)
		{
			int coeffCnt = 0;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					coeffCnt = pList[protocolId].CFCoeff.Count;
				}
			}
			return coeffCnt;
		}

		/// <summary>
		/// Gets the Kinetics
		/// </summary>
		public bool IsKinetics(int protocolId)
		{
			bool kinetics = false;
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					kinetics = pList[protocolId].Kinetics;
				}
			}
			return kinetics;
		}

		/// <summary>
		/// Gets the average EC50.
		/// </summary>
		public float GetGroupEC50(int protocolId, string groupId)
		{
			float ec50 = 0.0f;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					for(int i = 0; i < pList[protocolId].WellList.Count; i++)
					{
						if (pList[protocolId].WellList[i].SampleGroupId == groupId)
						{
							ec50 = pList[protocolId].WellList[i].EC50Value;
							break;
						}
					}
				}
			}
			return ec50;
		}

		/// <summary>
		/// This method returns the average rawdata of a well depending on the standardReplicateGorupId
		/// </summary>
		/// <param name="protocolId">protocol Id</param>
		/// <param name="groupId">group Id for a well</param>
		/// <param name="sampleGroupId">sampleGroupId for a well</param>
		/// <returns>average raw data for the given group Id and the sample group Id</returns>
		public double GetAvgRawData(int protocolId, string groupId, string sampleGroupId)
		{
			double result = 0.00;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (sampleGroupId == "")
							{ 
								if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
								{
									result = pList[protocolId].WellList[i].AvgRawData;
									break;
								}
							}
							else
							{
								if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId && pList[protocolId].WellList[i].SampleGroupId == sampleGroupId)
								{
									result = pList[protocolId].WellList[i].AvgRawData;
									break;
								}
							}
						}
					}
				}	
			}
			
			return result;
		}

		/// <summary>
		/// This method returns the std deviation of a well depending on the standardReplicateGroupId
		/// </summary>
		/// <param name="protocolId">protocol Id</param>
		/// <param name="groupId">group Id for a well</param>
		/// <returns>std Dev for the given group Id</returns>
		public float GetStdDev(int protocolId, string groupId)
		{
			float resultStdDev = 0.00f;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{
								resultStdDev = pList[protocolId].WellList[i].StDev;
								break;
							}
						}
					}
				}	
			}
			
			return resultStdDev;
		}

		/// <summary>
		/// This method  returns the Co-effecient of variance
		/// </summary>
		/// <param name="protocolId">protocol Id</param>
		/// <param name="groupId">group Id for a well</param>
		/// <returns>Co-effecient of variance </returns>
		public float GetCV(int protocolId, string groupId)
		{
			float resultCV = 0.00f;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{
								resultCV = pList[protocolId].WellList[i].CVValue;
								break;
							}
						}
					}
				}	
			}
			
			return resultCV;
		}

		/// <summary>
		/// Gets the lengh of path of light.
		/// </summary>
		public float GetPathLen(int protocolId, string groupId)
		{
			float pathLen = 0.00f;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{ 
								pathLen = pList[protocolId].WellList[i].Volume;
								break;
							}
						}
					}
				}	
			}
			return pathLen;
		}

		/// <summary>
		/// This method returns the extinction Coeff based on the standardReplicateGroupId
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId">standardReplicateGroupId for a well</param>
		/// <returns>extinction value for a well</returns>
		public string GetExtCoeff(int protocolId, string groupId)
		{
			string result = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{
								result = (pList[protocolId].WellList[i].ExtCoeff == null) ? pList[protocolId].WellList[i].ExtCoeff : pList[protocolId].WellList[i].ExtCoeff.Replace(".", RegionalSettings.DecimalSeperator) ;
								break;
							}
						}
					}
				}	
			}
			
			return (result == null) ? result : result.Replace(".", RegionalSettings.DecimalSeperator);
		}

		/// <summary>
		/// This method returns the signal blank ratio based on the standardReplicateGroupId
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId">standardReplicateGroupId for a well</param>
		/// <returns>signal blank ratio for a well</returns>
		public float GetSignalBlankRatio(int protocolId, string groupId)
		{
			float result = 0.00f;
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{
								result = pList[protocolId].WellList[i].SignalBlankRatio;
								break;
							}
						}
					}
				}	
			}
			return result;
		}

		/// <summary>
		/// This method returns the average calculated concentration based on the selected group Id
		/// </summary>
		/// <param name="protocolId">Protocol Id</param>
		/// <param name="groupId">standardReplicateGroupId for a well</param>
		/// <param name="dilution">true for Dilution groupId</param>
		/// <returns>average Calculated Concentration</returns>
		public string GetConcentration(int protocolId, string groupId, bool standard, bool dilution)
		{
			string result = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0)
					{
						for(int i = 0; i < pList[protocolId].WellList.Count; i++)
						{
							if (pList[protocolId].WellList[i].StandardReplicateGroupId == groupId)
							{ 
								if (dilution)
								{
									if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.unknown)
									{
									
										// An unknown well whose ConcDil is exactly 1.00 shows 0,
										// so ConcDil 1.00 yields "0".
										float fconcDil = (pList[protocolId].WellList[i].ConcDil == 1.00f) ? 0.00f : pList[protocolId].WellList[i].ConcDil;
										result = fconcDil.ToString();
									}
									else 
									{
										result = "n/a";
									}
								}
								else if (standard)
								{
									if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.standard)
									{
										float fconcDil =  pList[protocolId].WellList[i].ConcDil;
										result = fconcDil.ToString();
									}
									else 
									{
										result = "n/a";
									}
								}
								else
								{
									if (pList[protocolId].WellList[i].SelectState == UIControls.SelectState.unknown)
									{
										result = pList[protocolId].WellList[i].AvgCalcConc.ToString();
									}
									else 
									{
										result = "n/a";
									}
								}
								break;
							}
						}
					}
				}	
			}
			if (result == "NaN")
			{
				result = "n/a";
			}
			return result;
		}
	
		///<summary>Gets the start time of the read.</summary>
		public string[] GetStartTime(int protocolId,int readNumber)
		{
			string[] startTime = new string[1];
			if (protocolId < pList.Count)
			{
				for(int i=0; i<pList[protocolId].WellList.Count; i++)
				{
					if (pList[protocolId].WellList[i].StartTime.Count > readNumber)
					{
						startTime[0] = pList[protocolId].WellList[i].StartTime[readNumber].ToString();
						break;
					}
					else
					{
						startTime[0] = "";
						break;
					}
				}
			}
			return startTime;
		}
		
		///<summary>Gets the number of wells read.</summary>
		public int GetWellCount(int protocolId)
		{
			if (protocolId < pList.Count)
			{
				wellCount = pList[protocolId].WellList.Count;
			}
		
			return wellCount;
		}

		/// <summary>Gets the repeat count.</summary>
		public int GetRepeats(int protocolId)
		{
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if (pList[protocolId].WellList.Count > 0) 
					{
						wellRepeats = pList[protocolId].WellList[0].RunNumber;
						if( pList[protocolId].Type == OperationType.Absorbance && pList[protocolId].MultiReadsPerWell && pList[protocolId].WellList[0].Result != null )
						{
							wellRepeats = Math.Min(wellRepeats, pList[protocolId].WellList[0].Result.Count);
						}
					}
				}
			}
			return wellRepeats;
		}
		
		///<summary>returns true if more than one injector selected.</summary>
		public bool AreBothInjectorsSelected(int protocolId)
		{
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					if ((pList[protocolId].Inject[0] && pList[protocolId].Inject[1]) && !pList[protocolId].Kinetics)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the raw text of one reading for the well with this label, or "SAT" when the
		/// reading reaches the type's saturation limit. Absorbance reads the OD list with the same
		/// two-wavelength index mapping as GetWellData; luminescence and fluorescence read Result.
		/// Missing reads give an empty string, and dots become the regional separator when that
		/// setting is a comma.
		/// </summary>
		public string GetIndividualWellData(int protocolId, string label, int readNumber, string type)
		{
			double tempResult = 0;
			string result = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					foreach(WellDetails wd in pList[protocolId].WellList)
					{ 
						if (wd.WellLabel != null && wd.WellLabel.Equals(label))
						{
							if (type == "Absorbance")
							{
								bool processAsNormal = false;
					
								if( pList[protocolId].WaveLengthCount[0] == 2 )
								{
									// Cover all cases of off results for REF on off
									if( readNumber < pList[protocolId].RunCount )
									{
										if( wd.OD.Count > (readNumber*2) )
										{
											processAsNormal = true;
										}
									}
									else
									{
										// readNumber is reused as the OD index from here on; the
										// mapping matches the worked example in GetWellData.
										readNumber = readNumber - pList[protocolId].RunCount;
										int newResOnOffIndex = readNumber*2+1;
										if( wd.OD.Count > newResOnOffIndex)
										{
											int middle = (wd.OD.Count - 1)/2;
											readNumber = middle - readNumber + newResOnOffIndex;
											processAsNormal = true;
										}
									}
								}
								else
								{
									processAsNormal = wd.OD.Count > readNumber;
								}

								if (!processAsNormal)
									break;

								if (wd.OD[readNumber] != null && wd.OD[readNumber] != (object)"")
								{
									tempResult = Convert.ToDouble(wd.OD[readNumber]);
								}
								result = tempResult >= 100000000 ? "SAT" : wd.OD[readNumber].ToString();
							}
							else if (type == "Luminescence")
							{
								if (wd.Result.Count > readNumber)
								{
									if (wd.Result[readNumber] != null && wd.Result[readNumber] != (object)"")
									{
										tempResult = Convert.ToDouble(wd.Result[readNumber]);
									}
									result = tempResult >= 1e26 ? "SAT" : wd.Result[readNumber].ToString();
								}
							}
							else if (type == "Fluorescence")
							{
								if (wd.Result.Count > readNumber)
								{
									if (wd.Result[readNumber] != null && wd.Result[readNumber] != (object)"")
									{
										tempResult = Convert.ToDouble(wd.Result[readNumber]);
									}
									result = tempResult >= 100000000 ? "SAT" : wd.Result[readNumber].ToString();
								}
							}
							// Stops at the first label match even when no value was produced.
							break;
						}
					}
				}
			}
			if (!string.IsNullOrEmpty(result) && RegionalSettings.IsCommaSeperator)
			{
				result = result.Replace(".", RegionalSettings.DecimalSeperator);
			}
			return result;	
		}

		///<summary>Gets the CurveFit.</summary>
		public string GetCurveFit(int protocolId)
		{
			string curveFit = "";
			if (pList.Count > 0)
			{
				if (protocolId < pList.Count)
				{
					curveFit = pList[protocolId].CurveFit;
				}
			}
			return curveFit;
		}

		///<summary>Gets the Temperature</summary>
		public float GetTemperature(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					temperature = pList[protocolId].IncubateTemp;
				}
			}
			return temperature;
		}

		///<summary>Gets the Time</summary>
		public int GetTime(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					time = pList[protocolId].IncubateTime;
				}
			}
			return time;
		}

		///<summary>Gets the number of Wells in a read</summary>
		public int GetNumberOfWells(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count)
				{
					numberOfWells = pList[protocolId].PlateColumns * pList[protocolId].PlateRows;
				}
			}
			return numberOfWells;
		}

		///<summary>Gets the number of Cols in the plate</summary>
		public int GetPlateCols(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					plateCols = pList[protocolId].PlateColumns;
				}
			}
			return plateCols;
		}

		///<summary>Gets the number of Rows in the plate</summary>
		public int GetPlateRows(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					plateRows = pList[protocolId].PlateRows;
				}
			}
			return plateRows;
		}

		///<summary>The protocol name</summary>
		public string GetProtocolName(int protocolId)
		{
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					name = pList[protocolId].Label;
				}
			}
			return name;
		}

		///<summary>Get Dispense line details</summary>
		public string GetDispenseDetails(int protocolId, string type)
		{
			string dispense = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					dispense = type;
					if (pList[protocolId].Inject[0]) 
					{
						dispense += RegionalSettings.RecordSeparator + " "+ pList[protocolId].Volume[0] + "µl per well (Injector 1)";
					}
					if (pList[protocolId].Inject[1]) 
					{
						dispense += RegionalSettings.RecordSeparator + " " + pList[protocolId].Volume[1] + "µl per well (Injector 2)";
					}
				}
			}
			return dispense;
		}

		///<summary>Gets the shaking line details</summary>
		public string GetShakingDetails(int protocolId, string type)
		{
			string shake = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					shake = type + RegionalSettings.RecordSeparator + " " + pList[protocolId].ShakeTime+ "secs" + RegionalSettings.RecordSeparator + " " + pList[protocolId].ShakeIntensity + RegionalSettings.RecordSeparator + " " + pList[protocolId].ShakeType;
				}
			}
			return shake;
		}
	
		///<summary>Gets the incubation line details</summary>
		public string GetIncuabtionDetails(int protocolId, string type)
		{
			string incubate = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					incubate = type + RegionalSettings.RecordSeparator + " " + pList[protocolId].IncubateTime + "secs" + RegionalSettings.RecordSeparator + " " + pList[protocolId].IncubateTemp + "°C";
				}
			}
			return incubate;
		}

		///<summary>Gets the absorbency line details</summary>
		public string GetAbsDetails(int protocolId, string type)
		{
			string abs = "";
			string wl1 = "";
			string wl2 = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					if (pList[protocolId].WaveLengthCount[0] == 2)
					{
						if (pList[protocolId].WaveLength1[0] == "A" || pList[protocolId].WaveLength1[0] == "B")
						{
							wl1 = "(" + pList[protocolId].WaveLength1[1] + ")";
						}
					}
					if (pList[protocolId].WaveLengthCount[0] == 2) 
					{
						if (pList[protocolId].WaveLength2[0] == "A" || pList[protocolId].WaveLength2[0] == "B")
						{
							wl2 = "(" + pList[protocolId].WaveLength2[1] + ")";
						}
					}
					string read2 = (pList[protocolId].WaveLengthCount[0] == 2) ? RegionalSettings.RecordSeparator + " " + pList[protocolId].WaveLength2[0] + wl2 + "nm" : "";
					string perWell = (pList[protocolId].MultiReadsPerWell) ? RegionalSettings.RecordSeparator + " well scanning" : "";
					abs = type + RegionalSettings.RecordSeparator + " " + pList[protocolId].WaveLength1[0] + wl1 + "nm" + read2 + RegionalSettings.RecordSeparator + " " + GetNumberOfWells (protocolId) + " well plate" + perWell;
				}
			}
			return abs;
		}

		///<summary>Returns true if scanning</summary>
		public bool IsScanning(int protocolId)
		{
			bool scanning = false;
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					if (pList[protocolId].MultiReadsPerWell)
					{
						scanning = true;
					}
				}
			}
			return scanning;
		}

		/// <summary>
		/// First entry of WaveLengthCount converted to int, or 0 when out of range.
		/// </summary>
		public int GetWaveLengthCount(int protocolId)
		{
			int waveLength = 0;
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					waveLength = Convert.ToInt32(pList[protocolId].WaveLengthCount[0]);
				}
			}
			return waveLength;
		}

		/// <summary>
		/// index 1 selects WaveLength1 and index 2 selects WaveLength2; any other index gives an
		/// empty string. A first entry of A or B gets the second entry appended in parentheses.
		/// </summary>
		public string GetWaveLength(int protocolId, int index)
		{
			string wavelength = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					if (index == 1) 
					{
						wavelength = pList[protocolId].WaveLength1[0];
						if (wavelength == "A" || wavelength == "B")
						{
							wavelength = wavelength + "(" + pList[protocolId].WaveLength1[1] + ")";
						}
					}
					else if (index == 2)
					{
						wavelength = pList[protocolId].WaveLength2[0];
						if (wavelength == "A" || wavelength == "B")
						{
							wavelength = wavelength + "(" + pList[protocolId].WaveLength2[1] + ")";
						}
					}
				}
			}
			return wavelength;
		}

		///<summary>Gets the luminescence line details</summary>
		public string GetLumiDetails(int protocolId, string type)
		{
			string luminise = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					string perWell = (pList[protocolId].MultiReadsPerWell) ? RegionalSettings.RecordSeparator + " well scanning" : "";
					luminise = type;
					if (pList[protocolId].Inject[0]) 
					{
						luminise += RegionalSettings.RecordSeparator + " "+ pList[protocolId].Volume[0] + "µl per well (Injector 1)" + RegionalSettings.RecordSeparator + " " + pList[protocolId].Delay[0] +"min";
					}
					if (pList[protocolId].Inject[1]) 
					{
						luminise += RegionalSettings.RecordSeparator +" " + pList[protocolId].Volume[1] + "µl per well (Injector 2)" + RegionalSettings.RecordSeparator + " " + pList[protocolId].Delay[1] + "min";
					}
					luminise += RegionalSettings.RecordSeparator + " " + GetRepeats(protocolId) + "repeats" + RegionalSettings.RecordSeparator + " "+ GetNumberOfWells(protocolId) +" well plate" + perWell;
				}
			}
			return luminise;
		}

		///<summary>Gets the fluorescence line details</summary>
		public string GetFluoDetails(int protocolId, string type)
		{
			string fluoro = "";
			if (pList.Count > 0) 
			{
				if (protocolId < pList.Count) 
				{
					string perWell = (pList[protocolId].MultiReadsPerWell) ? RegionalSettings.RecordSeparator + " well scanning" : "";
					fluoro = type + RegionalSettings.RecordSeparator + " " + pList[protocolId].FluoroFilter;
					if (pList[protocolId].Inject[0]) 
					{
						fluoro += RegionalSettings.RecordSeparator + " "+ pList[protocolId].Volume[0] + "µl per well (Injector 1)" + RegionalSettings.RecordSeparator + " " + pList[protocolId].Delay[0] +"min";
					}
					if (pList[protocolId].Inject[1]) 
					{
						fluoro += RegionalSettings.RecordSeparator + " " + pList[protocolId].Volume[1] + "µl per well (Injector 2)" + RegionalSettings.RecordSeparator + " " + pList[protocolId].Delay[1] + "min";
					}
					fluoro += RegionalSettings.RecordSeparator + " " + GetRepeats(protocolId) + "repeats" + RegionalSettings.RecordSeparator + " "+ GetNumberOfWells(protocolId) +" well plate" + perWell;
				}
			}
			return fluoro;
		}

		/// <summary>
		/// Get Experiment Notes
		/// </summary>
		public string GetExperimentNotes()
		{
			if (pList.Count > 0)
			{
				if (pList[0].ExperimentNotes != null)
				{ 
					experimentNotes = pList[0].ExperimentNotes;
				}
				else 
				{
					experimentNotes = pList[0].ExperimentNotes;
				}
			}
			return experimentNotes;
		}

		/// <summary>
		/// Sets the Experiment Notes
		/// </summary>
		public void SetExperimentNotes(string notes)
		{
			if (pList.Count > 0)
			{
				pList[0].ExperimentNotes = notes;
			}
		}

		/// <summary>
		/// Loads the automation properties
		/// </summary>
		public void LoadProperties()
		{
            protocolCount = pList.Count;
		}

		/// <summary>
		/// Returns Protocol Type
		/// </summary>
		public  string GetProtocolType(int protocolId)
		{
			string label = "";
			OperationType type = OperationType.UserPrompt;
			if (pList.Count > protocolId)
			{
				type = pList[protocolId].Type;
			}

			switch(type) 
			{
				case OperationType.Absorbance:
					label = "Absorbance";
					break;
				case OperationType.Luminescence:
					label = "Luminescence";
					break;
				case OperationType.Fluorescence:
					label = "Fluorescence";
					break;
				case OperationType.Shaking:
					label = "Shaking";
					break;
				case OperationType.Incubation:
					label = "Incubation";
					break;
				case OperationType.Dispense:
					label = "Dispense";
					break;
				case OperationType.UserPrompt:
					label = "UserPrompt";
					break;
			}
			return label;
		}

		///<summary>Gets summary details as per the protocol type</summary>
		public string GetSummaryForProtocolType(int protocolId, string type) 
		{ 
			string result = "";
			switch(type) 
			{
				case "Absorbance":
					result = GetAbsDetails(protocolId, type);
					break;
				case "Luminescence":
					result = GetLumiDetails(protocolId,type);
					break;
				case "Fluorescence":
					result = GetFluoDetails(protocolId, type);
					break;
				case "Dispense":
					result = GetDispenseDetails(protocolId, type);
					break;
				case "Shaking":
					result = GetShakingDetails(protocolId, type);
					break;
				case "Incubation":
					result = GetIncuabtionDetails(protocolId, type);
					break;
			}
			return result;
		}

		#endregion

		///<summary>
		/// Returns Protocol List
		/// </summary>
		/// 
		public List<ProtocolSerializable> ProtocolList
		{
			// Exposes the live list, so callers that change it change this object's data.
			get { return pList; } 
		}

		///<summary>
		/// This method is using at the instrument initialization, it will get the map string of the wellmap and 
		/// calculate the rows count.
		/// </summary>
		/// <param name="wellmap">Hex string of the wellmap</param>
		/// <returns>Rows Count</returns>
		public int CalculateRowsCount(string wellmap)
		{
			int returnValue = 8;
			int length = wellmap.Length;

			switch(length)
			{
				case 2:
					returnValue = 2;
					break;
				case 3:
					returnValue = 3;
					break;
				case 8:
					returnValue = 4;
					break;
				case 12:
					returnValue = 6;
					break;
				case 24:
					returnValue = 8;
					break;
				case 96:
					returnValue = 16;
					break;
			}
			return returnValue;
		}

		///<summary>
		/// This method is using at the instrument initialization, it will get the map string of the wellmap and 
		/// calculate the cols count.
		/// </summary>
		/// <param name="wellmap">Hex string of the wellmap</param>
		/// <returns> Cols Count</returns>
		public int CalculateColsCount(string wellmap)
		{
			int returnValue = 12;
			int length = wellmap.Length;

			switch(length)
			{
				case 2:
					returnValue = 3;
					break;
				case 3:
					returnValue = 4;
					break;
				case 8:
					returnValue = 6;
					break;
				case 12:
					returnValue = 8;
					break;
				case 24:
					returnValue = 12;
					break;
				case 96:
					returnValue = 24;
					break;
			}
			return returnValue;
		}

		/// <summary>
		/// Tells whether the value at mapIndex belongs to a reference well. mapIndex counts values,
		/// so it is divided by the values per well, taken from the run when multiplexed, to get the
		/// active-well ordinal; mapIndex 5 with 2 values per well is well 2. As a side effect, the
		/// current protocol's RefIndexes is replaced by a fresh AbsRefIndexes result.
		/// </summary>
		public bool AbsReferenceWell(int mapIndex, int runIndex)
		{
			int wellIndex;
			MultiplexProtocol multiRun;
			if (currprotocolSerobj.MultiplexProtocolList.Count == 0)
			{
				wellIndex = mapIndex / ValuesPerWell;
			}
			else
			{
				multiRun = (MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex];
				wellIndex = mapIndex / multiRun.valuesPerWell;
			}

			currprotocolSerobj.RefIndexes = AbsRefIndexes(runIndex);
			foreach (int item in currprotocolSerobj.RefIndexes)
			{
				if (item == wellIndex)
				{
					return true;
				}
			}
			return false;
		}

		///<summary>
		/// Returns true if protocol changed
		/// </summary>
		public bool Edited
		{
			// True while either forceSave or protocolChanged is set. Assigning only affects
			// forceSave.
			get { return forceSave || protocolChanged; }
			set { forceSave = value; }
		}

		///<summary>
		/// Get the serializable obeject
		/// </summary>
		public ProtocolSerializable GetCurrProtocolSerobj()
		{
			return currprotocolSerobj;
		}

		///<summary>
		/// Set the serializable obeject
		/// </summary>
		public void SetCurrProtocolSerobj(ProtocolSerializable protocolSerobj)
		{
			currprotocolSerobj = protocolSerobj;
		}

		///<summary>
		/// Get the original serializable obeject
		/// </summary>
		public ProtocolSerializable GetOrigProtocolSerobj()
		{
			return origprotocolSerobj;
		}

		///<summary> 
		/// Returns the current protocol serialized object after resetting its result.
		/// </summary>
		public ProtocolSerializable CopyProtocolSerobj
		{
			get
			{
				// This new instance is discarded: result is reassigned to currprotocolSerobj, so
				// the caller gets that same object with Result reset to 0.
				ProtocolSerializable result = new ProtocolSerializable();

				// Reset Result since the object can be set as Refrence while copying.
				currprotocolSerobj.Result = 0;
				result = currprotocolSerobj;
				return result;
			}
		}

		/// <summary>
		/// Returns the run's operation type when multiplexed protocols exist and the list has an
		/// entry for runIndex; otherwise returns the current protocol's own type.
		/// </summary>
		public OperationType getMultiplexOperationType(int runIndex)
		{
			if (currprotocolSerobj.NumberOfProtocols > 0 
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				return ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).operationType;
			}
			return currprotocolSerobj.Type;
		}

		/// <summary>
		/// Same fallback rule as getMultiplexOperationType, applied to the kinetics flag.
		/// </summary>
		public bool getMultiplexKinetics(int runIndex)
		{
			if (currprotocolSerobj.NumberOfProtocols > 0 
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				return ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).kinetics;
			}
			return currprotocolSerobj.Kinetics;
		}

		/// <summary>
		/// Finds which pList entry owns a global run number from cumulative RunCount totals. For
		/// example, RunCounts 2 and 3 give totals 2 and 5, so runs 0-1 map to protocol 0 and runs
		/// 2-4 to protocol 1. The pList entry is returned only when the multiplex list has an entry
		/// for runIndex; otherwise the current protocol is returned.
		/// </summary>
		public ProtocolSerializable GetMultiplexProtocol(int runIndex)
		{ 
			int protocolIndex = 0;

			if (ProtocolList.Count == 0)
			{
				protocolIndex = 0;
			}
			else if (runIndex < ProtocolList[0].RunCount)
			{
				protocolIndex = 0;
			}
			else 
			{
				// The loop only searches indexes below NumberOfProtocols, and a run beyond all
				// totals keeps protocolIndex 0.
				for (int i = 1; i < currprotocolSerobj.NumberOfProtocols ; i ++)
				{
					if (runIndex >= GetToatalRunTill(i - 1) && runIndex < GetToatalRunTill(i))
					{
						protocolIndex = i;
					}
				}
			}

			if (currprotocolSerobj.NumberOfProtocols > 0
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				return ProtocolList[protocolIndex];
			}
			return currprotocolSerobj;
		}

		/// <summary>
		/// Uses the ProtocolIndex recorded in the run's MultiplexProtocol entry instead of
		/// recomputing it from run counts.
		/// </summary>
		public ProtocolSerializable GetProtocolStep(int runIndex)
		{
			if (currprotocolSerobj.NumberOfProtocols > 0 
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				int index = ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).ProtocolIndex;
				return ProtocolList[index];
			}
			return currprotocolSerobj;
		}

		/// <summary>
		/// Converts a global run number into the run number within its own protocol, as recorded by
		/// CopyProtocolInfo. Without a multiplex entry, the number is returned unchanged.
		/// </summary>
		public int GetProtocolStepRunIndex(int runIndex)
		{
			if (currprotocolSerobj.NumberOfProtocols > 0 
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				return ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).RunIndex;
			}
			return runIndex;
		}

		/// <summary>
		/// Sum of RunCount for pList entries 0 through protocolIndex inclusive.
		/// </summary>
		public int GetToatalRunTill(int protocolIndex)
		{ 
			int totalRuns = 0;
			for (int i = 0; i <= protocolIndex ; i ++)
			{
				totalRuns += ProtocolList[i].RunCount;
			}
			return totalRuns;
		}

		public bool GetMultiplexScanning(int runIndex)
		{
			if (currprotocolSerobj.NumberOfProtocols > 0 
				&& currprotocolSerobj.MultiplexProtocolList.Count > runIndex)
			{
				return ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).multiReadsPerWell;
			}
			return currprotocolSerobj.MultiReadsPerWell;

		}


		/// <summary>
		/// Returns the bit for the leftmost column of a row's hex value; each column step shifts it
		/// right by one. A 6-column row is stored in two hex digits (8 bits), so its columns use
		/// bits 7 to 2 starting at 0x80. A 3-column row fits one digit and starts at 0x08. Other
		/// widths start at their top bit; for example, 12 columns start at 1 &lt;&lt; 11.
		/// </summary>
		public static ulong GetRowMask( int cols )
		{
			ulong mask;
			if( cols == 6 )
			{
				mask = 0x80;
			}
			else if( cols == 3 )
			{
				mask = 0x08;
			}
			else
			{
				mask = ((ulong)1 << (cols-1));
			}
			return mask;
		}

		/// <summary>
		/// Hex digits per row are the columns divided by 4, plus one for 3 and 6 columns, whose
		/// bits do not fill whole digits. For example, 12 → 3, 24 → 6, 6 → 2 and 3 → 1.
		/// </summary>
		public static int GetNumCharsPerRow( int cols )
		{
			int numCharsPerRow = 0;
			if( cols == 6 || cols == 3 )
			{
				numCharsPerRow = (cols>>2) + 1;
			}
			else
			{
				numCharsPerRow = (cols>>2);
			}
			return numCharsPerRow;
		}

		/// <summary>
		/// Orders wells row by row using the column count of the protocol for
		/// Instrument.CFRunIndex. With 12 columns, A12 (row 0, col 11) ranks 11 and B1 (row 1, col
		/// 0) ranks 12, so A12 sorts first.
		/// </summary>
		public int CompareWellLabel(WellDetails info1, WellDetails info2)
		{
			if (info1.Row * GetMultiplexProtocol(Instrument.CFRunIndex).PlateColumns + info1.Col > info2.Row * GetMultiplexProtocol(Instrument.CFRunIndex).PlateColumns + info2.Col)
			{
				return 1;
			}
			else if (info1.Row * GetMultiplexProtocol(Instrument.CFRunIndex).PlateColumns + info1.Col < info2.Row * GetMultiplexProtocol(Instrument.CFRunIndex).PlateColumns + info2.Col)
			{
				return -1;
			}
			return 0;
		}

		///<summary>
		/// Retrieves the location of a well within a well map.
		/// </summary>
		/// <param name="index">The index of the well to locate.</param>
		/// <returns>The location of the well.</returns>
		public System.Drawing.Point WellMapLocation(int index, string wellMap)
		{
			int wellCounter = 0;
			System.Drawing.Point loc = new Point(0, 0);
			int rows = CalculateRowsCount(wellMap);
			int cols = CalculateColsCount(wellMap);

			for( int rowIndex = 0; rowIndex < rows; ++rowIndex )
			{
				ulong mask = GetRowMask(cols);
				int numCharsPerRow = GetNumCharsPerRow(cols);
				// Each row occupies numCharsPerRow hex digits. The map must be at least rows times
				// that long, or Substring throws.
				string rowStr = wellMap.Substring(rowIndex*numCharsPerRow,numCharsPerRow);
				ulong row = UInt64.Parse(rowStr, System.Globalization.NumberStyles.AllowHexSpecifier);
				for( int colIndex = 0; colIndex < cols; ++colIndex )
				{
					if( ( row & mask ) != 0 )
					{
						loc.X = colIndex;
						loc.Y = rowIndex;
						if( index == wellCounter )
						{
							return loc;
						}
						++wellCounter;
					}
					mask >>= 1;
				}
			}
			return loc;
		}

		///<summary>
		/// Counts the number of wells in a plate.
		/// </summary>
		/// <returns>The number of active wells in the plate.</returns>
		public int WellMapTotal(int runIndex)
		{
			int wellCounter = 0;
			string wellMap;
			if (currprotocolSerobj.MultiplexProtocolList.Count == 0 || runIndex == -1)
			{
				wellMap = currprotocolSerobj.WellMap;
			}
			else
			{
				wellMap = ((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).wellMap;
			}

			int rows = CalculateRowsCount(wellMap);
			int cols = CalculateColsCount(wellMap);
			for( int rowIndex = 0; rowIndex < rows; ++rowIndex )
			{
				ulong mask = GetRowMask(cols);
				int numCharsPerRow = GetNumCharsPerRow(cols);
				string rowStr = wellMap.Substring(rowIndex*numCharsPerRow,numCharsPerRow);
				ulong row = UInt64.Parse(rowStr, System.Globalization.NumberStyles.AllowHexSpecifier);
				for( int colIndex = 0; colIndex < cols; ++colIndex )
				{
					if( ( row & mask ) != 0 )
					{
						++wellCounter;
					}
					mask >>= 1;
				}
			}
			return wellCounter;
		}

		///<summary>
		/// Retrieves a bit array representing the active wells in a plate.
		/// </summary>
		/// <returns>The active well information.</returns>
		public BitArray WellMapBits
		{
			// Built fresh on each access from the current protocol's map.
			get { return CreateWellMapBits(currprotocolSerobj.WellMap); }
		}

		/// <summary>
		/// Uses the run's own map when multiplexed. Unlike in WellMapTotal, a runIndex of -1 is not
		/// special here.
		/// </summary>
		public BitArray getWellMapBits(int runIndex)
		{
			if (currprotocolSerobj.MultiplexProtocolList.Count == 0)
			{
				return CreateWellMapBits(currprotocolSerobj.WellMap);
			}
			return CreateWellMapBits(((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).wellMap);
		}

		///<summary>
		/// Creates a bit array based on the active wells passed in a hex string.
		/// </summary>
		/// <param name="wellMap">THe string representing the active wells.</param>
		/// <returns>A bit array representing the active wells passed.</returns>
		public BitArray CreateWellMapBits(string wellMap)
		{
			int cols = CalculateColsCount(wellMap);
			int rows = CalculateRowsCount(wellMap);
			BitArray bitArr = new BitArray(cols*rows);
			for( int rowIndex = 0; rowIndex < rows; ++rowIndex )
			{
				ulong mask = GetRowMask(cols);
				int numCharsPerRow = GetNumCharsPerRow(cols);
				string rowStr = wellMap.Substring(rowIndex*numCharsPerRow,numCharsPerRow);
				ulong row = UInt64.Parse(rowStr, System.Globalization.NumberStyles.AllowHexSpecifier);
				for( int colIndex = 0; colIndex < cols; ++colIndex )
				{
					if( ( row & mask ) == 0 )
					{
						bitArr[rowIndex*cols+colIndex] = false;
					}
					else
					{
						bitArr[rowIndex*cols+colIndex] = true;
					}
					mask >>= 1;
				}
			}
			return bitArr;
		}

		/// <summary>
		/// resultsList[0] holds the count and the values follow it; for example, {3, 2, 4, 6} sums
		/// to 12 and gives 4. Values past the end of the array are skipped, but the divisor stays
		/// the stored count.
		/// </summary>
		private float GetAverageValue(float[] resultsList) 
		{
			float total = 0;
			for (int counter = 1; counter <= resultsList[0]; counter++) 
			{
				if( counter < resultsList.Length)
					total = total + resultsList[counter];
			}
			float average = total/resultsList[0];
			return average;
		}
		
		/// <summary>
		/// Returns one well's stored numbers for a run as floats: the OD list for absorbance and
		/// the Result list otherwise. A well without a Result list, or an absorbance well without
		/// an OD list, gives an empty array. mapIndex indexes WellList directly and must be in
		/// range.
		/// </summary>
		public float[] GetScannedVales(int runIndex, int mapIndex)
		{
			ProtocolSerializable protocol = GetProtocolStep(runIndex);
			List<WellDetails> wells = protocol.WellList;
			if (wells[mapIndex].Result != null)
			{ 
				ArrayList odValues;
				if (protocol.Type == OperationType.Absorbance) 
				{	
					odValues = wells[mapIndex].OD;
				}
				else
				{
					odValues = wells[mapIndex].Result;
				}
			
				if (odValues != null)
				{ 
					float[] odValuesArray = new float[odValues.Count];
					for (int i = 0; i < odValues.Count; i++)
					{
						odValuesArray[i] = Convert.ToSingle(odValues[i]);
					}
					return odValuesArray;
				}
			
				return new float[0];
			}
			return new float[0];
			
		}

		/// <summary>
		/// Computes where a run starts in a flat results list by summing the earlier runs: kinetic
		/// or scanning runs add one slot per active well, and other runs add one slot. For example,
		/// if run 0 is kinetic on 24 wells and run 1 is a plain read, run 2 starts at index 25.
		/// </summary>
		public int MapToResultsList(int runIndex)
		{
			int index = 0;
			for(int i = 0; i < runIndex; ++i )
			{
				if (getMultiplexKinetics(i) || GetMultiplexScanning(i))
				{
					index += WellMapTotal(i);
				}
				else
				{
					++index;
				}
			}
			return index;
		}

		/// <summary>
		/// Boxes each float into a new ArrayList, keeping order.
		/// </summary>
		private ArrayList ConvertToArrayList(float[] floatArray)
		{
			ArrayList arrList = new ArrayList();
			float odFloatConverted;
			foreach (float odFloat in  floatArray)
			{
				odFloatConverted = (float)odFloat;
				arrList.Add(odFloatConverted);
			}
			return arrList;
		}

		/// <summary>
		/// Lists reference wells by their position among active wells rather than on the plate. For
		/// example, active plate bits 0, 1 and 3 with a reference bit at 3 give index 2. Both maps
		/// are indexed together, so they must decode to the same plate size.
		/// </summary>
		public ArrayList AbsRefIndexes(int runIndex)
		{
			BitArray refBitArr;
			if (currprotocolSerobj.MultiplexProtocolList.Count == 0)
			{
				refBitArr = CreateWellMapBits(currprotocolSerobj.ReferenceWellMap);
			}
			else
			{
				refBitArr = CreateWellMapBits(((MultiplexProtocol)currprotocolSerobj.MultiplexProtocolList[runIndex]).refWellMap);
			}
			
			BitArray wellMapBits = getWellMapBits(runIndex);
			ArrayList refIndexes = new ArrayList();
			int bitCounter = 0;
			for( int wellIndex = 0; wellIndex < wellMapBits.Count; ++wellIndex )
			{
				if( wellMapBits[wellIndex] )
				{
					if( refBitArr[wellIndex] )
					{
						refIndexes.Add(bitCounter);
					}
					++bitCounter;
				}
			}

			return refIndexes;
		}

		/// <summary>
		/// Number of values the instrument returns per well: 1 for kinetics; otherwise the
		/// wavelength counts of each injector whose read flag is set, summed over injectors 0 and
		/// 1.
		/// </summary>
		public int ValuesPerWell
		{
			get
			{
				if( currprotocolSerobj.Kinetics )
				{
					return 1;
				}
				int retVal = 0;
				for (int index = 0; index < 2; ++index)
				{
					InjectorID num = (InjectorID)index;
					if( currprotocolSerobj.GetRead(num) )
					{
						retVal += currprotocolSerobj.GetWavelengthCount(num);
					}
				}
				return retVal;
			}
			set // For Serialization
			{ }
		}

		///<summary>A list of protocol objects to house the protocol and all its refinements.</summary>
		private List<ProtocolSerializable> pList = new List<ProtocolSerializable>();
		/// <summary>
		/// Appended to the protocol name by ReadProtocolFile to form the file path.
		/// </summary>
		private string fileExtension = ".xml";

		///<summary>
		/// Stores whether the protocol has been altered since last saved or read.
		/// </summary>
		private bool protocolChanged = true;

		///<summary>
		/// Default constructor.
		/// </summary>
		public Protocol()
		{
			// Both objects start empty and distinct. _wellValueIndex starts at 1, so the first
			// absorbance reading is treated as the first wavelength.
			currprotocolSerobj = new ProtocolSerializable();
			origprotocolSerobj = new ProtocolSerializable();
			_wellValueIndex = 1;
		}

		///<summary>
		/// Sets the current protocol serializable object.  Used for sub-protocols.
		/// </summary>
		/// <param name="serobj">The protocol object to set for the protocol.</param>
		public void SetProtocolSerializable(ProtocolSerializable serobj)
		{
			// Replaces the reference only; origprotocolSerobj and the reading state keep their
			// values.
			currprotocolSerobj = serobj;
		}

		/// <summary>
		/// Writes an XML protocol file with new information about the protocol.
		/// Used to saves the graph and analysis module data corresponding to the protocol.
		/// </summary>
		/// <param name="protocolInfo">The file address for the protocol.</param>
		public bool WriteProtocolFile(ProtocolInfo protocolInfo)
		{
			// forceSave is cleared even when SaveNewProtocol returns false.
			bool saved = Instrument.ProtocolFiles.SaveNewProtocol(this, protocolInfo);
			forceSave = false;
			return saved;
		}

		///<summary>
		/// Clears the pending save flag of the data file.
		/// </summary>
		public void WriteDataFile()
		{
			forceSave = false;
		}

		///<summary>
		/// For serializer.
		/// </summary>
		/// <param name="filename"></param>
		public void DeserializeData(string filename)
		{
			// Loads into pList without touching currprotocolSerobj or its multiplex list;
			// ReadDataFile is the method that also populates those.
			XMLUtility.DeserializeData(filename, ref pList);
			if( pList != null )
			{
				foreach( ProtocolSerializable p in pList )
				{
					// Here only for backwards compatibility prior to Version 3.0.    This 
					// data file version was when multi-read per well was introduced.
					if( p.DataVersion < 5 )
					{
						p.DataVersion = 5;
					}
				}
			}
		}

		/// <summary>
		/// Reads an XML file with information about the read.
		/// </summary>
		/// <param name="filename">The file address for the protocol.</param>
		public bool ReadDataFile(string filename, out string errorReadingFile)
		{
			// Stays null unless an exception occurred. Callers must check it, because the method
			// still returns true after a caught failure.
			errorReadingFile = null;
			UIControls.Dialog infoDialog = null;
			try
			{
				ILog logger = log4net.LogManager.GetLogger(typeof(Protocol));
				if( logger.IsInfoEnabled )
				{
					logger.Info("ReadDataFile:StartTime:" + filename + DateTime.Now );
				}
				FileInfo info = new FileInfo(filename);
				// Files of 102400 bytes or more get a wait dialog shown on top, which the finally
				// block closes on every path.
				if (info.Length >= 102400) 
				{
					infoDialog = new UIControls.Dialog("DialogLarge.png");
					UIControls.DialogFrm infoDialogFrm = new UIControls.DialogFrm(infoDialog);
					infoDialogFrm.Visible = true;
					infoDialogFrm.ShowOnTop("Results", "Loading results. Please wait...", -1, UIControls.DialogButtons.None, null);
					infoDialogFrm.Update();
				}

				XMLUtility.DeserializeData(filename, ref pList);
				if( logger.IsInfoEnabled )
				{
					logger.Info("ReadDataFile:EndTime:" + filename + DateTime.Now );
				}

				// When ApplicationCurrentLocaleLCID is not 1033, data older than version 5 is
				// refused. The method then returns false before any protocol is populated, leaving
				// origprotocolSerobj and forceSave unchanged.
				if( pList != null && RegionalSettings.ApplicationCurrentLocaleLCID != 1033 )
				{
					foreach( ProtocolSerializable p in pList )
					{
						if( p.DataVersion < 5 )
						{
							return false;
						}
					}
				}
				// This method does not clear MultiplexProtocolList before PopulateProtocol appends
				// to it, so reading again into the same object adds more run entries.
				currprotocolSerobj.NumberOfProtocols = pList.Count;
				for (int counter = 0; counter < pList.Count; counter ++)
				{
					// Later protocols take the first protocol's label, so all steps of a
					// multi-step read share one name.
					if (counter > 0)
						pList[counter].Label = pList[0].Label;
					if (counter == 0)
					{
						currprotocolSerobj.ExperimentNotes = pList[counter].ExperimentNotes;
					}
					// Called in pList order, so the multiplex entries are laid out protocol by
					// protocol and a global run index counts through protocol 0's runs first.
					PopulateProtocol(pList[counter], counter);
				}
			}
			catch (Exception ex)
			{
				errorReadingFile = ex.Message;
			} 
			finally 
			{
				if (infoDialog != null) 
					infoDialog.ForceClose();
			}
			// Both fields now reference one instance, so a RejectChanges call after a read has no
			// separate copy to restore.
			origprotocolSerobj = currprotocolSerobj;
			forceSave = false;
			return true;
		}

		/// <summary>
		/// Populates all the relevant information retrieved from the read and stores it in the Serializable object.
		/// </summary>
		/// <param name="obj">The Serializable protocol object to be written</param>
		private void PopulateProtocol(ProtocolSerializable obj, int protocolIndex)
		{
			// Each call overwrites the current object's fields, so after the loop in ReadDataFile
			// they hold the last protocol's values, while per-run details survive in
			// MultiplexProtocolList. Exceptions are shown as an error dialog, and ReadDataFile
			// still processes the remaining protocols.
			try 
			{
				currprotocolSerobj.InstrumentSN = obj.InstrumentSN;
				currprotocolSerobj.Label = obj.Label;
				currprotocolSerobj.Prefix = obj.Prefix;
				currprotocolSerobj.Type = obj.Type;		
				currprotocolSerobj.WellMap = obj.WellMap;
				currprotocolSerobj.RunCount = obj.RunCount;
				currprotocolSerobj.Read = obj.Read;		
				currprotocolSerobj.Kinetics = obj.Kinetics;
				currprotocolSerobj.KineticCount = obj.KineticCount;

				currprotocolSerobj.KineticIntTime = obj.KineticIntTime; 
				currprotocolSerobj.WellList = obj.WellList;		
				currprotocolSerobj.CurveFit = obj.CurveFit;
				currprotocolSerobj.R2Value = obj.R2Value;
				currprotocolSerobj.CFStdDev = obj.CFStdDev;
				currprotocolSerobj.CFCoeff = obj.CFCoeff;
				currprotocolSerobj.DoseResponseGroupID = obj.DoseResponseGroupID;
				currprotocolSerobj.Units = obj.Units;
				currprotocolSerobj.StandardCounter = obj.StandardCounter;
				currprotocolSerobj.UnknownCounter = obj.UnknownCounter;
				currprotocolSerobj.SampleCounter = obj.SampleCounter;
				currprotocolSerobj.LastSampleColorIndex = obj.LastSampleColorIndex;
				currprotocolSerobj.WaveLengthCount = obj.WaveLengthCount;
				currprotocolSerobj.MultiReadsPerWell = obj.MultiReadsPerWell;
				currprotocolSerobj.PlateColumns = obj.PlateColumns;
				currprotocolSerobj.PlateRows = obj.PlateRows;
				// Adds one multiplex entry per run. CopyProtocolInfo reads ValuesPerWell from the
				// fields just copied above.
				for (int runIndex = 0; runIndex < obj.RunCount; runIndex++)
				{
					CopyProtocolInfo(obj, protocolIndex, runIndex);
				}
			} 
			catch (Exception ex) 
			{
				Instrument.MsgBox.ErrorDialog("Results Load Error", "Method: PopulateProtocol", ex);
			}
		}

		/// <summary>
		/// Call this before a new absorbance read so that AddDataPoint routes the first points into
		/// the reference slots again.
		/// </summary>
		public void ResetRefValues()
		{
			currprotocolSerobj.Ref1WaveLength1 = 0f;
			currprotocolSerobj.Ref2WaveLength1 = 0f;
			currprotocolSerobj.Ref1WaveLength2 = 0f;
			currprotocolSerobj.Ref2WaveLength2 = 0f;
			_areAllAbsWavelengthsRead = false;
		}

		/// <summary>
		/// Fills the reference slots in order, one per call: two slots for one wavelength (Ref1
		/// then Ref2 of wavelength 1) and four for two wavelengths. A slot counts as free while it
		/// holds 0. The flag that ends reference collection is set when the last slot fills. With
		/// any other wavelength count, nothing is stored.
		/// </summary>
		public void AddRefValues(float dataPoint)
		{
			if( currprotocolSerobj.WaveLengthCount[0] == 1 )
			{
				if( currprotocolSerobj.Ref1WaveLength1 == 0 )
				{
					currprotocolSerobj.Ref1WaveLength1 = dataPoint;
					return;
				}
				else if( currprotocolSerobj.Ref2WaveLength1 == 0 )
				{
					currprotocolSerobj.Ref2WaveLength1 = dataPoint;
					_areAllAbsWavelengthsRead = true;
					return;
				}
			}
			else if( currprotocolSerobj.WaveLengthCount[0] == 2 )
			{
				if( currprotocolSerobj.Ref1WaveLength1 == 0 )
				{
					currprotocolSerobj.Ref1WaveLength1 = dataPoint;
					return;
				}
				else if( currprotocolSerobj.Ref2WaveLength1 == 0 )
				{
					currprotocolSerobj.Ref2WaveLength1 = dataPoint;
					return;
				}
				else if( currprotocolSerobj.Ref1WaveLength2 == 0 )
				{
					currprotocolSerobj.Ref1WaveLength2 = dataPoint;
					return;
				}
				else if( currprotocolSerobj.Ref2WaveLength2 == 0 )
				{
					currprotocolSerobj.Ref2WaveLength2 = dataPoint;
					_areAllAbsWavelengthsRead = true;
					return;
				}
			}
		}

		/// <summary>
		/// Span between the two reference readings for wavelength 1 or 2, used as the denominator
		/// in GetAbsOD. Any index other than 1 selects wavelength 2.
		/// </summary>
		private float GetAbsWavelengthsDifference(int wavelengthIndex)
		{
			if (wavelengthIndex == 1)
			{
				return currprotocolSerobj.Ref1WaveLength1 - currprotocolSerobj.Ref2WaveLength1;//1
			}
			return currprotocolSerobj.Ref1WaveLength2 - currprotocolSerobj.Ref2WaveLength2;//2
		}

		/// <summary>
		/// Second reference reading, subtracted from each data point as the baseline in GetAbsOD.
		/// </summary>
		private float GetAbsRef2Wavelength(int wavelengthIndex)
		{
			if (wavelengthIndex == 1)
			{
				return currprotocolSerobj.Ref2WaveLength1;
			}
			return currprotocolSerobj.Ref2WaveLength2;

		}

		/// <summary>
		/// 1 or 2: which wavelength, or which injector reading, the next data point belongs to.
		/// AddDataPoint toggles it after each point when two values are taken per well.
		/// </summary>
		private int _wellValueIndex;

		/// <summary>
		/// Consumes one instrument reading. For absorbance, the first points become reference
		/// values. After that, each point is appended or inserted into the current well's Result
		/// and AnalyzedValue lists, and its OD list for absorbance. The well's label, run number
		/// and start time are then updated, and the current well index advances when the well is
		/// complete. Errors are shown as an error dialog rather than thrown.
		/// </summary>
		public void AddDataPoint(float dataPoint, int multiplexing, int currentProtocolIdx)
		{
			try
			{
				OperationType type = currprotocolSerobj.Type;
				if (type == OperationType.Absorbance && !_areAllAbsWavelengthsRead)
				{
					AddRefValues(dataPoint);
					return;
				}

				int dataCount;
				if( currprotocolSerobj.Kinetics )
				{
					// Kinetic reads collect KineticCount values per well. Scanning reads collect 9
					// values on a 3-column plate and 5 otherwise, and plain reads collect one.
					dataCount = currprotocolSerobj.KineticCount;
				}
				else if (currprotocolSerobj.MultiReadsPerWell)
				{
                    // Hard-coded - based on the Scan30x30, Scan16x16, Scan10x10, ScanHighPrecision values in the config file
					dataCount = (currprotocolSerobj.PlateColumns == 3 ) ? 9 : 5;
				}
				else 
				{
					dataCount = (currprotocolSerobj.RunCount > 1) ? 1 : 1;
				}

				WellDetails well = currprotocolSerobj.WellList[_currentWellIndex];
				CreateWellArrays(well, type);
				// For two-wavelength absorbance over several runs, points of the first wavelength
				// are inserted at the middle of the lists, so each list holds all first-wavelength
				// runs followed by all second-wavelength runs. Example with 2 runs: a1 → [a1], b1
				// → [a1, b1], a2 inserted at 1 → [a1, a2, b1], b2 → [a1, a2, b1, b2].
				bool addSecondReading = (type == OperationType.Absorbance && currprotocolSerobj.RunCount > 1 && currprotocolSerobj.WaveLengthCount[0] == 2) ? _wellValueIndex == 1 : false;
				int secondReadingIndex = 0;

				if (!addSecondReading)
				{
					well.Result.Add(dataPoint);
					well.AnalyzedValue.Add(dataPoint);
				}
				else
				{
					
					secondReadingIndex = well.Result.Count/2;
					well.Result.Insert(secondReadingIndex, dataPoint);
					well.AnalyzedValue.Insert(secondReadingIndex, dataPoint);
				}

				// Determine if we need to store off for the process of double wavelengths.
				bool useTwoWavelengths = false;
				if( type == OperationType.Absorbance )
				{
					// GetAbsOD reads _wellValueIndex before it is toggled below, so the point is
					// scaled by its own wavelength's references.
					float od = GetAbsOD(dataPoint);
					if (!addSecondReading)
					{
						well.OD.Add(od);
					}
					else
					{
						well.OD.Insert(secondReadingIndex, od);
					}

					if( currprotocolSerobj.WaveLengthCount[0] == 2 )
					{
						useTwoWavelengths = true;
					}
				}
				else if( type == OperationType.Fluorescence || type == OperationType.Luminescence )
				{
					// Fluorescence and luminescence alternate between two values per well when
					// both injectors are enabled.
					if( currprotocolSerobj.Inject[0] && currprotocolSerobj.Inject[1] )
					{
						useTwoWavelengths = true;
					}
				}

				// Called before the toggle, so SetWellProperties sees the index of the point just
				// stored.
				SetWellProperties(well, dataCount, type);

				if( useTwoWavelengths )
				{
					// Toggles 1 → 2 → 1. Returning to 1 means the well now has both of its values.
					_wellValueIndex = (_wellValueIndex != 1) ? 1 : 2;
				}

				// Wells with several values advance only once exactly dataCount results are
				// stored.
				if (dataCount > 1)
				{
					if (well.Result.Count == dataCount)
					{ 
						++_currentWellIndex;
					}
				}
				// When the same wavelength is read twice per well, the current value index decides
				// whether the well has got both of its readings.
				else if ( !useTwoWavelengths || _wellValueIndex == 1)
				{
					++_currentWellIndex;
				}

				// With several runs, the index wraps so the next run refills the same wells from
				// the start. With one run, it stops at the list length.
				if( currprotocolSerobj.RunCount > 1 && (_currentWellIndex == currprotocolSerobj.WellList.Count) )
				{
					_currentWellIndex = 0;
				}
			} 
			catch (Exception ex)
			{
				Instrument.MsgBox.ErrorDialog("Results Load Error", "Method: AddDataPoint", ex);
			}
		}
		/// <summary>
		/// Converts a raw reading to optical density as -log10((point - ref2) / (ref1 - ref2)),
		/// with the numerator floored at 0 and the result capped at 5. For example, references 1000
		/// and 0 with a point of 100 give a ratio of 0.1, so OD 1. A point at or below ref2 gives a
		/// ratio of 0 and OD 5.
		/// </summary>
		private float GetAbsOD(float dataPoint)
		{
			float dif = GetAbsWavelengthsDifference(_wellValueIndex);
			float numerator = dataPoint - GetAbsRef2Wavelength(_wellValueIndex);
			numerator = Math.Max(numerator, 0);
			float granularValue = numerator / dif;
			float finalval = 0;

			if (granularValue == 0)
			{
				finalval = 5.0f;
			}
			else
			{
				finalval = Convert.ToSingle(Math.Min(5.0d, -Math.Log10(granularValue)));
			}
			return finalval;
		}

		private void SetWellProperties(WellDetails well, int dataCount, OperationType type)
		{
            // Rows are lettered from character code 65 plus the row, and columns are numbered from
            // 1, so row 1 column 2 becomes B3.
            well.WellLabel = string.Format("{0}{1}",  Convert.ToChar(well.Row+65), well.Col+1);

			// RunNumber counts the readings stored so far, halved for two-wavelength absorbance,
			// where each run stores two values.
			if (dataCount > 1 || currprotocolSerobj.RunCount > 1)
			{
				if (type == OperationType.Absorbance && currprotocolSerobj.WaveLengthCount[0] == 2)
				{
					well.RunNumber = well.Result.Count/2;
				}
				else
				{
					well.RunNumber = well.Result.Count;
				}
			}
			else
			{
				well.RunNumber = 1;
			}
			
			well.IsRatio = false;

			// Start times are stored as seconds since the first entry of StartTimes. For
			// two-wavelength absorbance, the first-wavelength time is inserted at the middle of
			// the well's StartTime list, mirroring how AddDataPoint inserted the reading, and the
			// second-wavelength time is appended.
			if (currprotocolSerobj.RunCount > 1) 
			{
				ArrayList startTimes = currprotocolSerobj.StartTimes;
				int currentTimeIndex = well.Result.Count;
				if (type == OperationType.Absorbance && currprotocolSerobj.WaveLengthCount[0] == 2)
				{
					if (_wellValueIndex == 1) 
					{
						// Example: after a2 is inserted, Result holds 3 values, so the run is 3/2
						// = 1 and the stored time is StartTimes[1] minus StartTimes[0].
						currentTimeIndex = currentTimeIndex/2;
						DateTime currStart = (DateTime)startTimes[currentTimeIndex];
						TimeSpan tsDiff = currStart.Subtract((DateTime)startTimes[0]);
						int index =  well.StartTime.Count/2;
						well.StartTime.Insert(index, (int)tsDiff.TotalSeconds);
					}
					else 
					{
						// Example: after b2 is appended, Result holds 4 values, so (4-1)/2 = 1
						// selects the same run as a2.
						currentTimeIndex = (currentTimeIndex-1)/2;
						DateTime currStart = (DateTime)startTimes[currentTimeIndex];
						TimeSpan tsDiff = currStart.Subtract((DateTime)startTimes[0]);
						well.StartTime.Add((int)tsDiff.TotalSeconds);
					}
				}
				else
				{
					// With one value per run, the newest reading's position in Result is its run
					// number.
					--currentTimeIndex;
					TimeSpan tsDiff = ((DateTime)startTimes[currentTimeIndex]).Subtract((DateTime)startTimes[0]);
					well.StartTime.Add((int)tsDiff.TotalSeconds);
				}
			}
			else
			{
				// Single-run reads record 0 seconds for each reading.
				well.StartTime.Add(0);
			}
		}

		/// <summary>
		/// Creates the well's lists on its first reading. The check is on Result alone, so OD is
		/// created only when that first reading is absorbance.
		/// </summary>
		private static void CreateWellArrays(WellDetails well, OperationType type)
		{
			if (well.Result == null)
			{
				well.Result = new ArrayList();
				well.StartTime = new ArrayList();
				well.AnalyzedValue = new ArrayList();
				if( type == OperationType.Absorbance )
				{
					well.OD = new ArrayList();
				}
			}
		}

		/// <summary>
		/// Copies settings from origProt into the current protocol. Most fields are assigned by
		/// reference, so lists such as Inject, Volume and MultiplexProtocolList become shared.
		/// StartTimes and the fit lists are rebuilt as new ArrayLists holding the same elements.
		/// Wells are rebuilt as new WellDetails with layout and assignment fields only, without
		/// readings, and are appended to the existing WellList.
		/// </summary>
		public void MakeCopy(ProtocolSerializable origProt)
		{
			ArrayList startTime = new ArrayList();
			ArrayList cfCoeff = new ArrayList();
			ArrayList r2Value = new ArrayList();
			ArrayList cfStdDev = new ArrayList();
			ArrayList doseResponseGroupId = new ArrayList();

			GetCurrProtocolSerobj().AbsCalc = origProt.AbsCalc;
			GetCurrProtocolSerobj().AbsWellRef = origProt.AbsWellRef;
			GetCurrProtocolSerobj().Category = origProt.Category;
			GetCurrProtocolSerobj().Creator = origProt.Creator;
			GetCurrProtocolSerobj().DataVersion = origProt.DataVersion;
			GetCurrProtocolSerobj().DateRead = origProt.DateRead;
			GetCurrProtocolSerobj().Delay = origProt.Delay;
			GetCurrProtocolSerobj().DispenseVolume = origProt.DispenseVolume;
			GetCurrProtocolSerobj().DispSpeed = origProt.DispSpeed;

			GetCurrProtocolSerobj().ExperimentNotes = origProt.ExperimentNotes;
			GetCurrProtocolSerobj().CurveFit = origProt.CurveFit;  
			// These fit lists are replaced by fresh copies further down, so the assignments here
			// are overwritten.
			GetCurrProtocolSerobj().CFCoeff = origProt.CFCoeff;
			GetCurrProtocolSerobj().R2Value = origProt.R2Value;
			GetCurrProtocolSerobj().CFStdDev = origProt.CFStdDev;
			GetCurrProtocolSerobj().DoseResponseGroupID = origProt.DoseResponseGroupID;
			GetCurrProtocolSerobj().Units = origProt.Units;
			GetCurrProtocolSerobj().StandardCounter = origProt.StandardCounter;
			GetCurrProtocolSerobj().UnknownCounter = origProt.UnknownCounter;
			GetCurrProtocolSerobj().SampleCounter = origProt.SampleCounter;
			GetCurrProtocolSerobj().LastSampleColorIndex = origProt.LastSampleColorIndex;
			GetCurrProtocolSerobj().Filename = origProt.Filename;
			GetCurrProtocolSerobj().FluoOpticalKitID = origProt.FluoOpticalKitID;
			GetCurrProtocolSerobj().FluoroFilter = origProt.FluoroFilter;
			GetCurrProtocolSerobj().IncubateTemp = origProt.IncubateTemp;
			GetCurrProtocolSerobj().IncubateTime = origProt.IncubateTime;
			GetCurrProtocolSerobj().Inject = origProt.Inject;
			GetCurrProtocolSerobj().Injector = origProt.Injector;
			GetCurrProtocolSerobj().InstrumentSN = origProt.InstrumentSN;
			GetCurrProtocolSerobj().IntegrationTime = origProt.IntegrationTime;
			GetCurrProtocolSerobj().IsHeatedIncubation = origProt.IsHeatedIncubation;
			GetCurrProtocolSerobj().KineticCount = origProt.KineticCount;
			GetCurrProtocolSerobj().KineticIntTime = origProt.KineticIntTime;
			GetCurrProtocolSerobj().Kinetics = origProt.Kinetics;
			GetCurrProtocolSerobj().Label = origProt.Label;
			GetCurrProtocolSerobj().Locked = origProt.Locked;
			GetCurrProtocolSerobj().MultiplexProtocolList = origProt.MultiplexProtocolList;
			GetCurrProtocolSerobj().MultiReadsPerWell = origProt.MultiReadsPerWell;
			GetCurrProtocolSerobj().NumberOfProtocols = origProt.NumberOfProtocols;
			GetCurrProtocolSerobj().PlateColumns = origProt.PlateColumns;
			GetCurrProtocolSerobj().PlateRows = origProt.PlateRows;
			GetCurrProtocolSerobj().PostDelay = origProt.PostDelay;
			GetCurrProtocolSerobj().Prefix = origProt.Prefix;
			GetCurrProtocolSerobj().PreRunDelay = origProt.PreRunDelay;
			GetCurrProtocolSerobj().PromptText = origProt.PromptText;
			GetCurrProtocolSerobj().PumpIndex = origProt.PumpIndex;
			GetCurrProtocolSerobj().Ratio = origProt.Ratio;
			GetCurrProtocolSerobj().Read = origProt.Read;
			GetCurrProtocolSerobj().ReaderType = origProt.ReaderType;
			GetCurrProtocolSerobj().ReferenceWellMap = origProt.ReferenceWellMap;
			GetCurrProtocolSerobj().RefIndexes = origProt.RefIndexes;
			GetCurrProtocolSerobj().RefOnOff = origProt.RefOnOff;
			GetCurrProtocolSerobj().Ref1WaveLength1 = origProt.Ref1WaveLength1;
			GetCurrProtocolSerobj().Ref1WaveLength2 = origProt.Ref1WaveLength2;
			GetCurrProtocolSerobj().Ref2WaveLength1 = origProt.Ref2WaveLength1;
			GetCurrProtocolSerobj().Ref2WaveLength2 = origProt.Ref2WaveLength2;
			GetCurrProtocolSerobj().Result = origProt.Result;
			GetCurrProtocolSerobj().RunCount = origProt.RunCount;
			GetCurrProtocolSerobj().LoopCount = origProt.LoopCount;
			GetCurrProtocolSerobj().RunPeriod = origProt.RunPeriod;
			GetCurrProtocolSerobj().ShakeIntensity = origProt.ShakeIntensity;
			GetCurrProtocolSerobj().ShakeTime = origProt.ShakeTime;
			for(int i=0; i< origProt.StartTimes.Count; i++)
			{
				startTime.Add(origProt.StartTimes[i]);
				
			}

			GetCurrProtocolSerobj().StartTimes = startTime;
			for(int i =0; i < origProt.CFCoeff.Count; i++)
			{
				cfCoeff.Add(origProt.CFCoeff[i]);
			}
			GetCurrProtocolSerobj().CFCoeff = cfCoeff;
			for(int i =0; i < origProt.R2Value.Count; i++)
			{
				r2Value.Add(origProt.R2Value[i]);
			}
			GetCurrProtocolSerobj().R2Value = r2Value;
			for(int i =0; i < origProt.CFStdDev.Count; i++)
			{
				cfStdDev.Add(origProt.CFStdDev[i]);
			}
			GetCurrProtocolSerobj().CFStdDev = cfStdDev;
			for(int i =0; i < origProt.DoseResponseGroupID.Count; i++)
			{
				doseResponseGroupId.Add(origProt.DoseResponseGroupID[i]);
			}
			GetCurrProtocolSerobj().DoseResponseGroupID = doseResponseGroupId;

			GetCurrProtocolSerobj().ShakeType = origProt.ShakeType;
			GetCurrProtocolSerobj().Type = origProt.Type;
			GetCurrProtocolSerobj().Version = origProt.Version;
			GetCurrProtocolSerobj().Volume = origProt.Volume;
			GetCurrProtocolSerobj().WaveLength = origProt.WaveLength;
			GetCurrProtocolSerobj().WaveLength1 = origProt.WaveLength1;
			GetCurrProtocolSerobj().WaveLength2 = origProt.WaveLength2;
			GetCurrProtocolSerobj().WaveLengthCount = origProt.WaveLengthCount;
			GetCurrProtocolSerobj().WellInfo = origProt.WellInfo;

			foreach (WellDetails well in origProt.WellList)
			{
				WellDetails newWellDetails = new WellDetails();
				newWellDetails.WellLabel = well.WellLabel;
				newWellDetails.Col = well.Col;
				newWellDetails.Row = well.Row;
				newWellDetails.IsRatio = well.IsRatio;
				newWellDetails.IsReference = well.IsReference;
				newWellDetails.IsAssigned = well.IsAssigned;
				newWellDetails.IsSample = well.IsSample;
				newWellDetails.StandardReplicateGroupId = well.StandardReplicateGroupId;
				newWellDetails.SampleGroupId = well.SampleGroupId;
				// ExtCoeff is stored with the regional decimal separator in place of dots.
				newWellDetails.ExtCoeff = (well.ExtCoeff == null) ? well.ExtCoeff : well.ExtCoeff.Replace(".", RegionalSettings.DecimalSeperator);
				newWellDetails.ExtCoeffManual = well.ExtCoeffManual;
				newWellDetails.ConcDil = well.ConcDil;
				newWellDetails.Volume = well.Volume;
				newWellDetails.SampleColorIndex = well.SampleColorIndex;
				newWellDetails.Red = well.Red;
				newWellDetails.Green = well.Green;
				newWellDetails.Blue = well.Blue;
				newWellDetails.EC50Value = well.EC50Value;
				newWellDetails.IsOutlier = well.IsOutlier;
				newWellDetails.SelectState = well.SelectState;
				GetCurrProtocolSerobj().WellList.Add(newWellDetails);
			}
			GetCurrProtocolSerobj().WellMap = origProt.WellMap;
		}

		/// <summary>
		/// Records one run of a protocol as a MultiplexProtocol, tagged with its protocol position
		/// and local run number, and appends it to the current protocol's multiplex list. The list
		/// therefore grows in the order PopulateProtocol is called.
		/// </summary>
		private void CopyProtocolInfo(ProtocolSerializable protocol, int protocolIndex, int runIndex)
		{
			MultiplexProtocol multiPlexProt = new MultiplexProtocol();
			
			multiPlexProt.ProtocolIndex = protocolIndex;
			multiPlexProt.RunIndex = runIndex;
			multiPlexProt.wellMap = protocol.WellMap;
			multiPlexProt.label = protocol.Label;
			multiPlexProt.dateRead = protocol.DateRead;
			multiPlexProt.runCount = protocol.RunCount;
			multiPlexProt.loopCount = protocol.LoopCount;
			// Read from currprotocolSerobj rather than from protocol, so it depends on
			// PopulateProtocol having copied Kinetics and the read settings first.
			multiPlexProt.valuesPerWell = ValuesPerWell;
			multiPlexProt.version = protocol.Version;
			multiPlexProt.operationType = protocol.Type;
			multiPlexProt.kinetics = protocol.Kinetics;
			multiPlexProt.result = protocol.Result;
			multiPlexProt.refWellMap = protocol.ReferenceWellMap;
			multiPlexProt.kineticCount =  protocol.KineticCount;
			multiPlexProt.multiReadsPerWell = protocol.MultiReadsPerWell;
			multiPlexProt.shakeIntensity = protocol.ShakeIntensity;
			multiPlexProt.shakeTime = protocol.ShakeTime;
			multiPlexProt.shakeType = protocol.ShakeType;
			multiPlexProt.incubateTemp = protocol.IncubateTemp;
			multiPlexProt.incubateTime = protocol.IncubateTime;
			multiPlexProt.volume = protocol.Volume;
			
			multiPlexProt.curveFit = protocol.CurveFit;  
			multiPlexProt.cfCoeff = protocol.CFCoeff;
			multiPlexProt.r2Value = protocol.R2Value;
			multiPlexProt.cfStdDev = protocol.CFStdDev;
			multiPlexProt.doseResponseGroupID = protocol.DoseResponseGroupID;
			multiPlexProt.units = protocol.Units;
			multiPlexProt.standardCounter = protocol.StandardCounter;
			multiPlexProt.unknownCounter = protocol.UnknownCounter;
			multiPlexProt.sampleCounter = protocol.SampleCounter;
			multiPlexProt.lastSampleColorIndex = protocol.LastSampleColorIndex;
			currprotocolSerobj.MultiplexProtocolList.Add(multiPlexProt);
		}	
	
		/// <summary>
		/// Reads an XML file with information about the read.
		/// </summary>
		/// <param name="directory">The file address dir for the protocol.</param>
		/// <param name="protocol">The file address for the protocol</param>
		public List<ProtocolSerializable> ReadProtocolFile(DirectoryInfo directory, ProtocolInfo pInfo)
		{
			List<ProtocolSerializable> list = new List<ProtocolSerializable>();
			UIControls.Dialog infoDialog = null;
			try 
			{
				if (pInfo.Name != "")
				{
					// The path is the directory, a backslash, the name and the .xml extension.
					string filename = directory.FullName + "\\" + pInfo.Name + fileExtension;
					// Files of 100 KB or more show a "please wait" dialog while deserializing.
					FileInfo info = new FileInfo(filename);
					if (info.Length >= 102400) 
					{
						infoDialog = new UIControls.Dialog("DialogLarge.png");
						UIControls.DialogFrm infoDialogFrm = new UIControls.DialogFrm(infoDialog);
						infoDialogFrm.Visible = true;
						infoDialogFrm.ShowOnTop("Protocols", "Loading protocols. Please wait...", -1, UIControls.DialogButtons.None, null);
						infoDialogFrm.Update();
					}
					XMLUtility.DeserializeData(filename, ref list);
					if( list != null )
					{
						foreach( ProtocolSerializable p in list )
						{
							// Here only for backwards compatibility prior to Version 3.0.    This 
							// data file version was when multi-read per well was introduced.
							if( p.DataVersion < 5 )
							{
								p.DataVersion = 5;
							}
						}
					}

					forceSave = false;
					currprotocolSerobj.Label = pInfo.Name;
					currprotocolSerobj.Category = pInfo.Category;
					if (list.Count > 0)
						currprotocolSerobj.ExperimentNotes = list[0].ExperimentNotes;
					// The current protocol's WellMap must already be set. The table matches
					// CalculateColsCount and CalculateRowsCount, defaulting to 12 by 8.
					int len = currprotocolSerobj.WellMap.Length;
					switch (len)
					{
						case 2:
							currprotocolSerobj.PlateColumns = 3;
							currprotocolSerobj.PlateRows = 2;
							break;
						case 3:
							currprotocolSerobj.PlateColumns = 4;
							currprotocolSerobj.PlateRows = 3;
							break;
						case 8:
							currprotocolSerobj.PlateColumns = 6;
							currprotocolSerobj.PlateRows = 4;
							break;
						case 12:
							currprotocolSerobj.PlateColumns = 8;
							currprotocolSerobj.PlateRows = 6;
							break;
						case 24:
							currprotocolSerobj.PlateColumns = 12;
							currprotocolSerobj.PlateRows = 8;
							break;
						case 96:
							currprotocolSerobj.PlateColumns = 24;
							currprotocolSerobj.PlateRows = 16;
							break;
						default:
							currprotocolSerobj.PlateColumns = 12;
							currprotocolSerobj.PlateRows = 8;
							break;
					}
				}
			} 
			catch(Exception) 
			{
			} 
			finally 
			{
				if (infoDialog != null)
					infoDialog.ForceClose();
			}
			return list;
		}

		///<summary>
		/// This control is used to make sure all of the serializable settings are set
		/// appropriately.  Occurs on quit button.
		/// </summary>
		public void RejectChanges()
		{
			// Points the current protocol back at the saved original by reference, so later edits
			// through either field affect both.
			currprotocolSerobj = origprotocolSerobj;
		}

		///<summary>Adds a start time to the arraylist.</summary>
		public void AddStartTime(DateTime time)
		{
			// SetWellProperties subtracts StartTimes[0] from these times to get each reading's
			// offset in seconds.
			currprotocolSerobj.StartTimes.Add(time);
		}

		///<summary>Finds the Well Name.</summary>
		private string Wellname(int resultIndex)
		{
			if( currprotocolSerobj.Type == OperationType.Absorbance )
			{
				if( resultIndex < 2 )
				{
					string[] refnames = {"Ref(on)","Ref(off)"};
					return refnames[resultIndex];
				}
				resultIndex -= 2;
			}
			int wellNum;
			if( currprotocolSerobj.Type == OperationType.Luminescence ||
				currprotocolSerobj.Type == OperationType.Fluorescence )
			{
				if( currprotocolSerobj.Kinetics )
				{
					wellNum = resultIndex / currprotocolSerobj.KineticCount;
				}
				else
				{
					wellNum = resultIndex / ValuesPerWell;
				}
			}
			else
			{
				wellNum = resultIndex / ValuesPerWell;				
			}
			Point p = WellMapLocation(wellNum, currprotocolSerobj.WellMap);
			// Row letters stop at P, enough for the 16-row plate.
			string[] rowNames = {"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P"};
			return rowNames[p.Y]+(p.X+1).ToString();
		}

		///<summary>Sets the values in the WellInfo.</summary>
		public void AddWellParams( UIControls.Well[,] wells, int cols, int rows )
		{
			for( int i = 0; i < rows; i++ )
				for( int j = 0; j < cols; j++ )
				{
					if( wells[j,i].isSelected )
					{
						currprotocolSerobj.WellInfo = new WellDetails();
						currprotocolSerobj.WellInfo.Col = j;
						currprotocolSerobj.WellInfo.Row = i;
						currprotocolSerobj.WellInfo.SampleGroupId = wells[j,i].sampleGroupId;
						currprotocolSerobj.WellInfo.ConcDil = wells[j,i].concDil;
						currprotocolSerobj.WellInfo.ExtCoeff = (wells[j,i].extCoeff == null) ? wells[j,i].extCoeff : wells[j,i].extCoeff.Replace(".", RegionalSettings.DecimalSeperator);
						currprotocolSerobj.WellInfo.ExtCoeffManual = wells[j,i].extCoeffManual;
						currprotocolSerobj.WellInfo.StandardReplicateGroupId = wells[j,i].standardReplicateGroupId;
						currprotocolSerobj.WellInfo.IsAssigned = wells[j,i].isAssigned;
						currprotocolSerobj.WellInfo.IsReference = wells[j,i].isReference;
						currprotocolSerobj.WellInfo.IsSample = wells[j,i].isSample;
						currprotocolSerobj.WellInfo.Volume = wells[j,i].volume;
						currprotocolSerobj.WellInfo.SampleColorIndex = wells[j,i].sampleColorIndex;
						currprotocolSerobj.WellInfo.Red = wells[j,i].red;
						currprotocolSerobj.WellInfo.Green = wells[j,i].green;
						currprotocolSerobj.WellInfo.Blue = wells[j,i].blue;
						currprotocolSerobj.WellInfo.SelectState = wells[j,i].selectState;			
						currprotocolSerobj.WellList.Add(currprotocolSerobj.WellInfo);
					}
				}
		}

	    /// <summary>
		/// This method gets the well info from the prot file and populate it.
		/// </summary>
		public void RetrieveWellParams( UIControls.Well[,] wells )
		{
			// Inverse of AddWellParams: copies each stored well's settings back into the grid cell
			// at its column and row. Cells without a stored well keep their values, and positions
			// outside the grid throw.
			foreach(WellDetails wellDetails in currprotocolSerobj.WellList) 
			{
				wells[wellDetails.Col, wellDetails.Row].sampleGroupId = wellDetails.SampleGroupId;
				wells[wellDetails.Col, wellDetails.Row].concDil = wellDetails.ConcDil;
				wells[wellDetails.Col, wellDetails.Row].extCoeff = (wellDetails.ExtCoeff == null) ? wellDetails.ExtCoeff : wellDetails.ExtCoeff.Replace(".", RegionalSettings.DecimalSeperator);
				wells[wellDetails.Col, wellDetails.Row].extCoeffManual = wellDetails.ExtCoeffManual;
				wells[wellDetails.Col, wellDetails.Row].standardReplicateGroupId = wellDetails.StandardReplicateGroupId;
				wells[wellDetails.Col, wellDetails.Row].isAssigned = wellDetails.IsAssigned;
				wells[wellDetails.Col, wellDetails.Row].isReference = wellDetails.IsReference;
				wells[wellDetails.Col, wellDetails.Row].isSample = wellDetails.IsSample;
				wells[wellDetails.Col, wellDetails.Row].volume = wellDetails.Volume;
				wells[wellDetails.Col, wellDetails.Row].sampleColorIndex = wellDetails.SampleColorIndex;
				wells[wellDetails.Col, wellDetails.Row].red = wellDetails.Red;
				wells[wellDetails.Col, wellDetails.Row].green = wellDetails.Green;
				wells[wellDetails.Col, wellDetails.Row].blue = wellDetails.Blue;
				wells[wellDetails.Col,wellDetails.Row].selectState = wellDetails.SelectState;			
			}
		}
	}
}
