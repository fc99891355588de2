using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;
using custom_exception;
namespace cpservices
{
	internal class CCPDatasetHandling
	{
		/*----------------------- Constant Defination ------------------------*/
		private const String IDSUBSTRING		= "_Id";
		private const String TEXTSUBSTRING		= "_Text";
		/*--------------------- Function Name Declaration --------------------*/
		private const String FTN_CONSTRUCTOR			= "CCPDatasetHandling";
		private const String FTN_ASYNC_INTRNL_DATASET	= "aSyncInteranlSetDataset";
		private const String FTN_GETDATASET				= "GetDataSet";
		private const String FTN_RECOVER_DATASET		= "RecoverDataset";
		private const String FTN_DATA_DELETE			= "DataDelete";
		private const String FTN_MERGE_UPDATE_EXIST_TBL	= "MergeUpdateExistingTable";
		private const String FTN_MERGE_EXST_TBL_NEWROW	= "MergeExistingTableNewRow";
		private const String FTN_MERGECREATENEWTABLE	= "MergeCreateNewTable";
		/*------------------------- Global Variables -------------------------*/
		private System.Collections.ArrayList m_colChanges;
		private System.Collections.ArrayList m_colRedo;
		private System.Collections.ArrayList m_UndoChangeSteps;
		private System.Collections.ArrayList m_RedoChangeSteps;
		private System.Data.DataSet m_UndoRedoDataSet;
		private ushort m_maxUndoRedoLvls;
		private uint m_currentSteps;
		private AsyncSetDataset aSyncSetDataset;
		private bool m_isDatasetReady;
		private IAsyncResult m_AsycRet;
		private CCPXmlHandling theXmlHandling;
		private XmlDocument m_SynXMLDataset = null;
		private bool m_isSynchronized = false;
		private System.Data.DataSet theOldDataSet = null;

		/*------------------- Functions and Procedures ---------------------*/
		private System.Data.DataSet m_dsDataSet;
		/// <summary>
		/// Starts with an empty live dataset and baseline. Undo depth is limited to one batch.
		/// </summary>
		public CCPDatasetHandling(CCPXmlHandling aXmlHandling)
		{
			// EndUpdates folds older batches into the baseline once the batch count is over this
			// limit.
			m_maxUndoRedoLvls=1;
			m_currentSteps=0;
			theXmlHandling = aXmlHandling;
			m_isDatasetReady=false;
			m_isSynchronized=false;
			theOldDataSet=null;
			m_dsDataSet=new System.Data.DataSet("LTD_CODEPLUG_DATASET");
			if(m_dsDataSet == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_CONSTRUCTOR,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			m_UndoRedoDataSet=new System.Data.DataSet("LTD_CODEPLUG_DATASET");
			if(m_UndoRedoDataSet == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_CONSTRUCTOR,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			m_colChanges= new System.Collections.ArrayList();
			
			if(m_colChanges == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_CONSTRUCTOR,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			m_colRedo= new System.Collections.ArrayList();
			m_UndoChangeSteps= new System.Collections.ArrayList();
			m_RedoChangeSteps= new System.Collections.ArrayList();
			if(m_colRedo == null||m_UndoChangeSteps == null||m_RedoChangeSteps == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_CONSTRUCTOR,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			aSyncSetDataset = new AsyncSetDataset(this.aSyncInteranlSetDataset);
			if(aSyncSetDataset == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_CONSTRUCTOR,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
		}

		/// <summary>
		/// The document is passed by ref, as aSyncInteranlSetDataset takes it.
		/// </summary>
		private delegate void AsyncSetDataset(ref XmlDocument xdGUIXMLDoc);

		/// <summary>
		/// Runs on a thread-pool thread through Task.Run. It rebuilds m_dsDataSet from the XML
		/// and drops the old one.
		/// </summary>
		private void aSyncInteranlSetDataset(ref XmlDocument xdGUIXMLDoc)
		{
			if(m_dsDataSet != null)
				m_dsDataSet.Dispose();

			m_dsDataSet = new System.Data.DataSet("LTD_CODEPLUG_DATASET");
			if(m_dsDataSet == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_ASYNC_INTRNL_DATASET,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			StringReader xmlStreamReader=new StringReader(xdGUIXMLDoc.OuterXml);
			
			if(xmlStreamReader==null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_ASYNC_INTRNL_DATASET,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			// ReadXml with no schema infers tables from the element structure. The inferred
			// columns are strings, and the ListID comparisons in the merge code rely on that.
			m_dsDataSet.ReadXml(xmlStreamReader);
				
			// The undo baseline is taken only when there is no history. A reload in the middle of
			// history keeps the older baseline, and undo replays from there.
			if(m_colChanges.Count==0&&m_UndoChangeSteps.Count==0)
			{
				m_UndoRedoDataSet=m_dsDataSet.Copy();
			}
		}
		/// <summary>
		/// Blocks until the pending SetDataset load finishes, so callers read a complete dataset.
		/// It needs an earlier SetDataset, since m_AsycRet is set only there.
		/// </summary>
		public bool IsDatasetReady()
		{
			if(m_isDatasetReady == false)
			{
				((System.Threading.Tasks.Task)m_AsycRet).GetAwaiter().GetResult();
				m_isDatasetReady = true;
			}
			return m_isDatasetReady;
		}

		/// <summary>
		/// Starts loading the dataset in the background and returns at once. Every reader calls
		/// IsDatasetReady first.
		/// </summary>
		public void SetDataset(ref XmlDocument xdGUIXMLDoc)
		{

			m_isDatasetReady = false;
			m_isSynchronized= false;
			XmlDocument xdLoadDoc = xdGUIXMLDoc;
			m_AsycRet = System.Threading.Tasks.Task.Run(() => aSyncSetDataset(ref xdLoadDoc));
			// This is usually false here. The flag becomes true only after IsDatasetReady has
			// joined the load.
			m_isDatasetReady = m_AsycRet.IsCompleted;
		}

		//Bug Fixed - 14.2
		public void GetDataset(ref XmlDocument xdGUIXMLDoc,ref bool isSameXml)
		{
			IsDatasetReady();
			isSameXml = true;
			// A view is built again only after the dataset was replaced (load, reset, undo),
			// because m_isSynchronized is cleared on each replacement.
			if(m_SynXMLDataset == null || !m_isSynchronized)
			{
				// theOldDataSet is the dataset left behind by the last reset. It is disposed only
				// now, when the view that used it is replaced.
				if(theOldDataSet != null)
					theOldDataSet.Dispose();

				// XmlDataDocument binds to the dataset and keeps both in step. From this point
				// schema changes on m_dsDataSet fail, which the merge catch blocks handle.
				m_SynXMLDataset = new XmlDataDocument(m_dsDataSet);

				if(m_SynXMLDataset == null)
				{
					custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_GETDATASET,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				isSameXml = false;
				m_isSynchronized= true;
			}
			xdGUIXMLDoc = m_SynXMLDataset;
		}

		/// <summary>
		/// Replaces a bound dataset with an unbound copy so schema changes can go ahead. It does
		/// nothing if no view is bound.
		/// </summary>
		private void ResetDataset()
		{
			if(!m_isSynchronized)
				return;

			m_isDatasetReady = false;
			m_isSynchronized= false;
			
			// The old dataset is kept, not disposed, because the caller's XML view still refers to
			// it. GetDataset disposes it later.
			theOldDataSet = m_dsDataSet;
			// Clone the dataset
			m_dsDataSet = m_dsDataSet.Copy();
			m_isDatasetReady = true;
		}

		/// <summary>
		/// The live dataset goes through the reset above. Any other dataset is swapped for a copy
		/// through the ref, and the original is disposed.
		/// </summary>
		private void ResetDataset(ref System.Data.DataSet dsDataSet)
		{
			if(dsDataSet.Equals(m_dsDataSet))
			{
				ResetDataset();
				dsDataSet = m_dsDataSet;
				return;
			}
			// Clone the dataset
			System.Data.DataSet oldDataset = dsDataSet;
			// Clone the dataset
			dsDataSet = oldDataset.Copy();
			// Clear the old dataset from memory
			oldDataset.Dispose();
		}

		//Bug Fixed -14.2
		public void RecoverDataset(String sCPDoc,ref XmlDocument xdGUIXMLDoc)
		{	
			m_isDatasetReady = false;
			m_isSynchronized= false;
			
			theOldDataSet = m_dsDataSet;
			
			//Create a new dataset
			m_dsDataSet = new System.Data.DataSet("LTD_CODEPLUG_DATASET");
			if(m_dsDataSet == null)
			{
				custom_exception.CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_RECOVER_DATASET,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}

			// Clear the old dataset from memory
			theOldDataSet.Dispose();
			theOldDataSet = null;

			XmlDocument newxmlDoc = new XmlDocument();
			// A null resolver stops LoadXml from fetching external DTDs or entities named in the
			// text.
			newxmlDoc.XmlResolver = null;
			newxmlDoc.LoadXml(sCPDoc);

			xdGUIXMLDoc = newxmlDoc;
			//now modify the change log
			for(int ii=0;ii<m_currentSteps ; ii++)
			{
				m_colChanges.RemoveAt(m_colChanges.Count-1);
			}
			
			m_currentSteps=0;
			//Create the dataset with the raw xml dataset
			SetDataset(ref xdGUIXMLDoc);
		}
		/// <summary>
		/// Adds one change document to the open batch. The batch is closed by EndUpdates.
		/// </summary>
		public void LogChanges(ref XmlDocument xdUpdXmlDoc)
		{
			//Add the xml for the Changes made
			m_colChanges.Add(xdUpdXmlDoc);
			m_currentSteps++;
		}
		/// <summary>
		/// Undoes the last iUndoLvls change documents. It copies the baseline and replays all
		/// earlier documents, because changes cannot be reversed one by one. Example: 5 logged,
		/// undo 2, so changes 1 to 3 are replayed on the baseline copy.
		/// </summary>
		public void Undo(int iUndoLvls)
		{
			if(iUndoLvls > m_colChanges.Count)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1157,GetType().ToString(),"Undo",Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}

			System.Data.DataSet Undo_dsDataSet = m_UndoRedoDataSet.Copy();

			for (int ii=0;ii<(m_colChanges.Count - iUndoLvls);ii++)
			{
				XmlDocument xdUpdXMLDoc;
				xdUpdXMLDoc=(XmlDocument) m_colChanges[ii];
				MergeUpdates_UndoRedo(ref Undo_dsDataSet,ref xdUpdXMLDoc);
			}

			// Moved newest first, so m_colRedo ends with the oldest undone change. With changes 4
			// and 5 undone, m_colRedo holds [5, 4].
			for (int ij =0;ij<iUndoLvls;ij++)
			{
				m_colRedo.Add(m_colChanges[m_colChanges.Count-1]);
				m_colChanges.RemoveAt(m_colChanges.Count-1);
			}

			m_isDatasetReady = false;
			m_isSynchronized= false;
			// The rebuilt copy becomes live without disposing the previous one. m_isSynchronized
			// is false, so the next GetDataset builds a new view.
			m_dsDataSet = Undo_dsDataSet;

			m_isDatasetReady = true;
		}

		/// <summary>
		/// Reapplies undone changes on top of the live dataset, oldest first. With m_colRedo [5, 4]
		/// and 2 levels, 4 is applied and then 5.
		/// </summary>
		public void Redo(int iRedoLvls)
		{
			// Exception if REDO Levels greater than the no of steps to take
			if(iRedoLvls > m_colRedo.Count)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1158,GetType().ToString(),"Redo",Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			// Redo does not clear m_isSynchronized. If a view is bound, replay errors go through
			// ResetDataset(ref), which here swaps m_dsDataSet itself.
			for (int ii=1;ii<=iRedoLvls;ii++)
			{
				XmlDocument xdUpdXMLDoc;
				xdUpdXMLDoc=(XmlDocument)m_colRedo[m_colRedo.Count - ii];
				MergeUpdates_UndoRedo(ref m_dsDataSet,ref xdUpdXMLDoc);
			}
			// Moves the documents back in the order they were first logged, so the change log
			// matches the dataset again.
			for (int ij =0;ij<iRedoLvls;ij++)
			{
				m_colChanges .Add(m_colRedo[m_colRedo.Count-1]);
				m_colRedo.RemoveAt(m_colRedo.Count-1);
			}
		}

		/// <summary>
		/// Undoes the whole last batch. Its size is the last entry that EndUpdates stored.
		/// </summary>
		public void Undo()
		{
			if(m_UndoChangeSteps.Count==0)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1157,GetType().ToString(),"Redo",Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			int tiUndoRedoLevels;

			// Entries are stored as uint by EndUpdates, and Convert is needed to unbox them as
			// int.
			tiUndoRedoLevels=Convert.ToInt32(m_UndoChangeSteps[(m_UndoChangeSteps.Count-1)],NumberFormatInfo.InvariantInfo);

			Undo(tiUndoRedoLevels);
			m_RedoChangeSteps.Add(tiUndoRedoLevels);
			m_UndoChangeSteps.RemoveAt(m_UndoChangeSteps.Count-1);

			// The XML handler's cache is dropped because the whole dataset was swapped.
			theXmlHandling.NeedFreshCache();

		}
		/// <summary>
		/// Redoes the last batch that was undone, by its stored size.
		/// </summary>
		public void Redo()
		{
			if(m_RedoChangeSteps.Count==0)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1158,GetType().ToString(),"Redo",Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			int tiUndoRedoLevels;

			tiUndoRedoLevels=Convert.ToInt32(m_RedoChangeSteps[(m_RedoChangeSteps.Count-1)],NumberFormatInfo.InvariantInfo);
			Redo(tiUndoRedoLevels);
			m_UndoChangeSteps.Add(tiUndoRedoLevels);
			m_RedoChangeSteps.RemoveAt(m_RedoChangeSteps.Count-1);
			theXmlHandling.NeedFreshCache();

		}
		/// <summary>
		/// Closes the open batch and records its size. Any redo history is discarded because a new
		/// edit ends it.
		/// </summary>
		public void EndUpdates()
		{
			m_UndoChangeSteps.Add(m_currentSteps);
			// m_maxUndoRedoLvls is 1, so only the latest batch can be undone. Example: after the
			// second EndUpdates the first batch's documents are replayed into the baseline and
			// removed from the log.
			if(m_UndoChangeSteps.Count>m_maxUndoRedoLvls)
			{
				Int64 tiUndoRedoLevels;
				tiUndoRedoLevels=Convert.ToInt64(m_UndoChangeSteps[0],NumberFormatInfo.InvariantInfo);

				// The oldest documents are folded into the baseline in logged order. This keeps
				// "baseline plus log equals live data" true.
				for (int  ii=0;ii<tiUndoRedoLevels;ii++)
				{
					XmlDocument xdUpdXmlDoc;
					xdUpdXmlDoc=(XmlDocument)m_colChanges[0];
					MergeUpdates_UndoRedo(ref m_UndoRedoDataSet,ref xdUpdXmlDoc);
					m_colChanges.RemoveAt(0);
				}
				m_UndoChangeSteps.RemoveAt(0);
			}
			// The redo documents and their batch sizes are cleared together.
			m_colRedo.Clear();
			m_RedoChangeSteps.Clear();
			m_currentSteps=0;
		}
		
		//Bug Fixed - 14.2
		// Handling call for data updation by other components

		public void DataUpdate(bool blAddChange,ref XmlDocument xdUpdXMLDoc)
		{
			// Creating a local copy of the xml data supplies by other components
			// In some cases the other components may have attached there nodes to this Document
			// we wish to delete those nodes.

			XmlDocument xdNewDoc = new XmlDocument();
			xdNewDoc.XmlResolver = null;
			// A copy is parsed so that removing DELETED does not change the caller's document,
			// which may still be logged for undo.
			xdNewDoc.LoadXml(xdUpdXMLDoc.OuterXml);

			// Deleting the attached nodes that may be present in the Xml Doc
			XmlNode delElement = xdNewDoc.DocumentElement.SelectSingleNode("DELETED");

			if(delElement != null) delElement.ParentNode.RemoveChild(delElement);

			// Merging the XML Data into the Data Set
			MergeUpdates(ref xdNewDoc);
		}

		// Handling call for data deletion

		//The function expect document for deletd nodes
		public void DataDelete(String sTagName,int iListID,int iListLetID, ref XmlDocument xdUpdNodes)
		{
			IsDatasetReady();
			// Validation for the passed Parameters.
			bool blMatchFound=false;


			DataTable dtTargetTable=m_dsDataSet.Tables[sTagName];
			if(dtTargetTable==null)
			{			
				CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}

			// Value Magic
			// if iListLetID =-1 then it is assumed that the user wants to delete a Main List item
			DataRow dtTargetRow=null;

			for (int ii=0;ii<dtTargetTable.Rows.Count;ii++)
			{
				dtTargetRow = dtTargetTable.Rows[ii];

				if( dtTargetRow.RowState != DataRowState.Deleted )
				{
					// Values are compared as text, so a stored "7" and iListID 7 match.
					if(dtTargetRow["ListID"].ToString().Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
					{
						// iListLetID -1 selects a main list item. A table with a ListLetID column
						// holds sub list items, and asking to delete a main item there throws
						// 1079.
						if(iListLetID ==-1)
						{
							//We are checking for an Error condition.
							// The user wants to delete a Main List
							// And there exists a Sub List under this Main List
							// so we throw an exeection.
							if(dtTargetTable.Columns["ListLetID"]!=null)
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1079,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
							blMatchFound = true;
							// Removing the row with Rows.Remove drops it at once; it is not left
							// as a Deleted row. The break keeps only the first match, so duplicate
							// IDs lose one row per call.
							dtTargetTable.Rows.Remove(dtTargetRow);

							break;
						}
						else
						{
							if(dtTargetRow["ListLetID"].ToString().Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)))
							{
								blMatchFound = true;
								dtTargetTable.Rows.Remove(dtTargetRow);
								break;
							}
						}
					}
				}
			}
			// AcceptChanges runs even when nothing matched, so any pending edits in this table are
			// committed before 1090 is thrown.
			dtTargetTable.AcceptChanges();
			theXmlHandling.NeedFreshCache();
			
			// Noted Value Magic
			// if iListLetID =-1 Exception is thrown because we need a list of deleted
			// item for undo operations.
			if(blMatchFound==false)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1090,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
			// Creating an exclusive Element for deleted Nodes in the Xml data Doc.
			// only one DELETED element can be present in an Xml document
			// Now before this element was explicitly attached to the XML document be the GUI
			// On the next delete operation, two such elements were created in the XmlDocument resulting
			// in an error followed by a crash

			// Adding the DELETED Element
			XmlNode delElement = xdUpdNodes.DocumentElement.SelectSingleNode("DELETED");
			// Only one DELETED element per document. A second one would be skipped by
			// SelectSingleNode, and its entries would never be replayed.
			if(delElement==null)
			{
				delElement = xdUpdNodes.CreateNode(XmlNodeType.Element,"DELETED",string.Empty);
				// A document with no root element gets no DELETED element. AppendChild below then
				// adds the entry to a node that is not in the document.
				if(xdUpdNodes.DocumentElement!=null )
					xdUpdNodes.DocumentElement.AppendChild(delElement);
			}


			XmlNode nodDelNode = xdUpdNodes.CreateNode(XmlNodeType.Element,sTagName,string.Empty);
			((XmlElement)nodDelNode).SetAttribute("ListID",iListID.ToString(NumberFormatInfo.InvariantInfo));
			((XmlElement)nodDelNode).SetAttribute("ListLetID",iListLetID.ToString(NumberFormatInfo.InvariantInfo));

			delElement.AppendChild(nodDelNode);

			return;

		}

		/// <summary>
		/// The same removal on an explicit dataset, used during replay. It records nothing and
		/// throws 1090 if the row is already gone.
		/// </summary>
		private void DataDelete(System.Data.DataSet dsDataSet,String sTagName,int iListID,int iListLetID)
		{
			IsDatasetReady();
			// Validation for the passed Parameters.
			bool blMatchFound=false;


			DataTable dtTargetTable=dsDataSet.Tables[sTagName];
			if(dtTargetTable==null)
			{			
				CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}

			// Value Magic
			// if iListLetID =-1 then it is assumed that the user wants to delete a Main List item
			DataRow dtTargetRow=null;

			for (int ii=0;ii<dtTargetTable.Rows.Count;ii++)
			{
				dtTargetRow = dtTargetTable.Rows[ii];

				if( dtTargetRow.RowState != DataRowState.Deleted )
				{
					if(dtTargetRow["ListID"].ToString().Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
					{
						if(iListLetID ==-1)
						{
							//We are checking for an Error condition.
							// The user wants to delete a Main List
							// And there exists a Sub List under this Main List
							// so we throw an exeection.
							if(dtTargetTable.Columns["ListLetID"]!=null)
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1079,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
							blMatchFound = true;
							dtTargetTable.Rows.Remove(dtTargetRow);

							break;
						}
						else
						{
							if(dtTargetRow["ListLetID"].ToString().Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)))
							{
								blMatchFound = true;
								dtTargetTable.Rows.Remove(dtTargetRow);
								break;
							}
						}
					}
				}
			}
			dtTargetTable.AcceptChanges();
			theXmlHandling.NeedFreshCache();
			
			// Noted Value Magic
			// if iListLetID =-1 Exception is thrown because we need a list of deleted
			// item for undo operations.
			if(blMatchFound==false)
			{
				CCustomException exception = CCustomExceptionHandler.CreateException(1090,GetType().ToString(),FTN_DATA_DELETE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw exception;
			}
		}

		// Handling Call to Wrappers for Undo and Redo
		public void MergeUpdates_UndoRedo(ref System.Data.DataSet dsDataSet,ref XmlDocument xdUpdNodes)
		{
			bool blFoundDelNode = false;
			XmlDocument xdDelNew = new XmlDocument();
			XmlDocument xdUpdNew = new XmlDocument();
			xdUpdNew.XmlResolver = null;

			xdUpdNew.LoadXml(xdUpdNodes.OuterXml);
			// DELETED entries are split off so the merge sees only additions and updates.
			XmlNode xndelNode = xdUpdNew.DocumentElement.SelectSingleNode("DELETED");
			if(xndelNode != null )
			{
				blFoundDelNode = true;
				//Copy Node to xdDelNode
				XmlNode importNode = xdDelNew.ImportNode(xndelNode,true);
				xdDelNew.AppendChild(importNode);
			
				//Delete DELETED node from the xndelNode
				xndelNode.ParentNode.RemoveChild(xndelNode);
			}

			// MergeUpdate without Delete nodes
			MergeUpdates(ref dsDataSet,ref xdUpdNew);
			
			//save Deleted Nodes

			if(blFoundDelNode ==true)
				if(xdDelNew != null)
					if(xdDelNew.DocumentElement!= null)
					{
						XmlNode delXmlNode = xdDelNew.DocumentElement;
						for(int i=0;i < delXmlNode.ChildNodes.Count;i++)
						{
							XmlNode xnDelEntry = delXmlNode.ChildNodes[i];
							String sTableName = xnDelEntry.Name;
							// Each deletion entry must carry ListID and ListLetID attributes.
							// DataDelete always writes both, using -1 for a main list item.
							int iListID = Convert.ToInt32(xnDelEntry.Attributes["ListID"].Value,NumberFormatInfo.InvariantInfo);
							int iListLetID = int.Parse(xnDelEntry.Attributes["ListLetID"].Value,NumberFormatInfo.InvariantInfo);
							
							DataDelete(dsDataSet,sTableName,iListID,iListLetID);
						}
						
					}
		}
		
		// Handling call for data updation from the class object
		public void MergeUpdates(ref System.Data.DataSet dsDataSet, ref XmlDocument xdUpdNodes)
		{
			XmlNode xnRoot = xdUpdNodes.DocumentElement;
			ProcessMergeNode(ref dsDataSet,xnRoot);
		}
		
		
		/// <summary>
		/// Gives 0 when the table does not exist. Rows removed by DataDelete are already gone, so
		/// Rows.Count is the live count.
		/// </summary>
		public void GetItemQuantity(String sTypeID, ref int iItemQuantity)
		{
			IsDatasetReady();
			if(m_dsDataSet.Tables[sTypeID]==null)
			{
				iItemQuantity=0;
				return;
			}
			iItemQuantity=m_dsDataSet.Tables[sTypeID].Rows.Count;
		}
		// Handling call for data updation by the components
		public void MergeUpdates(ref XmlDocument xdUpdNodes)
		{
			XmlNode xnRoot = xdUpdNodes.DocumentElement;
			ProcessMergeNode(ref xnRoot);
		}

		// Recursive call handling for data updation from XML Docs
		private void ProcessMergeNode(ref XmlNode xnCurrNode)
		{
			IsDatasetReady();

			XmlNodeList xnlChildNodes=xnCurrNode.ChildNodes;
			String sNodeType;
			if(!xnCurrNode.Equals(xnCurrNode.OwnerDocument.DocumentElement))
			{
				String sTableName= xnCurrNode.Name;
				bool blTagValueFlag = false;
				String sTagValue = String.Empty;
				// Only a single text child counts as a tag value. Mixed content, or a single
				// element child, leaves blTagValueFlag false and no text column is touched.
				if(xnCurrNode.ChildNodes.Count==1)
				{
					sNodeType = xnCurrNode.ChildNodes[0].NodeType.ToString(NumberFormatInfo.InvariantInfo);

					if(xnCurrNode.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
					{
						// This the Text Value of the XML Tag
						// So we need accordingly update our Dataset.
						blTagValueFlag = true;
						sTagValue= xnCurrNode.InnerText;
					}
				}
				else if(xnCurrNode.ChildNodes.Count==0)
				{
					blTagValueFlag = true;
					sTagValue = String.Empty;
				}

				bool blListIDFlag = false;
				bool blListLetIDFlag = false;

				// When an XML Elemnt does not have element in an XML Node, it
				// is created as a data table instead of a Column

				int iListID = -1;
				int iListLetID = -1;

				if(xnCurrNode.Attributes["ListID"] != null)
				{
					blListIDFlag = true;
					iListID = Convert.ToInt32(xnCurrNode.Attributes["ListID"].Value,NumberFormatInfo.InvariantInfo);
				}
				if(xnCurrNode.Attributes["ListLetID"] != null)
				{
					blListLetIDFlag = true;
					iListLetID = Convert.ToInt32(xnCurrNode.Attributes["ListLetID"].Value,NumberFormatInfo.InvariantInfo);
				}
				// The table is chosen by element name alone. Two elements with the same name at
				// different depths therefore share one table.
				if(m_dsDataSet.Tables[sTableName]!=null)
				{
					// Found a Table, so updating the element
					MergeUpdateExistingTable(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValueFlag,sTagValue);
				}
				else
				{
					// Found a New Element
					// So addinga new table to the DS
					MergeCreateNewTable(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValueFlag,sTagValue);
				}
			}

			// Children are processed after their parent, so a parent table and row exist before a
			// child needs them.
			for(int ii=0;ii<xnCurrNode.ChildNodes.Count;ii++)
			{
				if(xnCurrNode.ChildNodes[ii].NodeType.Equals(XmlNodeType.Element))
				{
					XmlNode xnChildNode = xnCurrNode.ChildNodes[ii];
					ProcessMergeNode(ref xnChildNode);
				}
			}
		}

		/// <summary>
		/// Same walk as above, applied to the given dataset, and the root element is skipped here
		/// too.
		/// </summary>
		private void ProcessMergeNode(ref System.Data.DataSet dsDataSet,XmlNode xnCurrNode)
		{
			IsDatasetReady();

			XmlNodeList xnlChildNodes=xnCurrNode.ChildNodes;
			String sNodeType;
			if(!xnCurrNode.Equals(xnCurrNode.OwnerDocument.DocumentElement))
			{
				String sTableName= xnCurrNode.Name;
				bool blTagValueFlag = false;
				String sTagValue = String.Empty;
				if(xnCurrNode.ChildNodes.Count==1)
				{
					sNodeType = xnCurrNode.ChildNodes[0].NodeType.ToString(NumberFormatInfo.InvariantInfo);

					if(xnCurrNode.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
					{
						// This the Text Value of the XML Tag
						// So we need accordingly update our Dataset.
						blTagValueFlag = true;
						sTagValue= xnCurrNode.InnerText;
					}
				}
				else if(xnCurrNode.ChildNodes.Count==0)
				{
					blTagValueFlag = true;
					sTagValue = String.Empty;
				}

				bool blListIDFlag = false;
				bool blListLetIDFlag = false;

				// When an XML Elemnt does not have element in an XML Node, it
				// is created as a data table instead of a Column

				int iListID = -1;
				int iListLetID = -1;

				if(xnCurrNode.Attributes["ListID"] != null)
				{
					blListIDFlag = true;
					iListID = Convert.ToInt32(xnCurrNode.Attributes["ListID"].Value,NumberFormatInfo.InvariantInfo);
				}
				if(xnCurrNode.Attributes["ListLetID"] != null)
				{
					blListLetIDFlag = true;
					iListLetID = Convert.ToInt32(xnCurrNode.Attributes["ListLetID"].Value,NumberFormatInfo.InvariantInfo);
				}
				if(dsDataSet.Tables[sTableName]!=null)
				{
					// Found a Table, so updating the element
					MergeUpdateExistingTable(ref dsDataSet,ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValueFlag,sTagValue);
				}
				else
				{
					// Found a New Element
					// So addinga new table to the DS
					MergeCreateNewTable(ref dsDataSet,ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValueFlag,sTagValue);
				}
			}

			for(int ii=0;ii<xnCurrNode.ChildNodes.Count;ii++)
			{
				if(xnCurrNode.ChildNodes[ii].NodeType.Equals(XmlNodeType.Element))
				{
					ProcessMergeNode(ref dsDataSet,xnCurrNode.ChildNodes[ii]);
				}
			}
		}


		// Bug Fixed -14
		// Updation function that is a wrapper of the MergeUpdateExistingTable
		private void MergeUpdateExistingTable(ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID,int iListLetID,bool blTagValue,String sTagValue)
		{
			// This updates the first row that matches the element. If no row matches, it adds a
			// row instead. It works on m_dsDataSet only.
			IsDatasetReady();
			try
			{
				// Checking For the exsitance of the XML Node
				DataTable dtTargetTable= m_dsDataSet.Tables[sTableName];
				
				// This will not happen this function is called only if the Table is found 
				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				//this is the flag used to specify the existance
				// when found matched record
				// We will find out that the corresponding record
				// exsits throbbing in the memory
				bool blRecordExistsInTable=false;

				// This is the Current index of the row in Memory
				int iCurrentTargetRow=-1;
				DataRow dtTargetRow;

				// Row matching: ListID and ListLetID both have to match when both attributes are
				// present, and ListID alone when only it is present. With no ListID the first row
				// that is not deleted is treated as the target, so single-row tables are
				// overwritten in place.
				for (int ii=0;ii<dtTargetTable.Rows.Count;ii++)
				{
					dtTargetRow = dtTargetTable.Rows[ii];

					if( dtTargetRow.RowState != DataRowState.Deleted )
					{
						if(blListIDFlag==true)
						{
							if(blListLetIDFlag==true)
							{
								// object.Equals against a string matches only if the column stores
								// strings. An Int32 value written by MergeExistingTableNewRow
								// never matches here, so a second update of such a row appends
								// another row.
								if(dtTargetRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo))==true)
								{
									if(dtTargetRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo))==true)
									{
										blRecordExistsInTable=true;

										iCurrentTargetRow =ii;
										break;
									}
								}
							}
							else
							{
								if(dtTargetRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo))==true)
								{
									blRecordExistsInTable=true;

									iCurrentTargetRow =ii;
									break;
								}
							}
						}
						else
						{
							// Fall Back onto the Apllicable
							blRecordExistsInTable=true;

							// Check XmlNode -> Must be a table level elemnt
							iCurrentTargetRow =ii;
							break;

						}
					}
				}

				// This algorithm is obsolete in the new variable xml schema implementation
				// Except the fact that it may be used for 1 level data handling like merge
				// and record keeping of data of tables like Key Presses 
				
				// It is the customer that guides the associations between two diffrent tables
				// the customer can all so specify the way the table layount should be created
				// if there is any change in the table hierarchy as per the IVN Tree
				
				// this algorithm is not conforming for new structure for the Voice Initials List
				
				// in can be used for software that is still based on the old schema like key presses module
				// here there is no multi level reference of table -> and there is a fixed structure of the main
				// table with lets in the form of a _Id column extending the main table
				
				DataRow dtFoundRow = null;
				if(blRecordExistsInTable ==true)
				{
					// Updating the record found to be present on the data table
					// in this context dtFoundRow is a pointer to the data rows
					// in the dataset we need to be able to do ReadOnly o face prune operations 
					// by us as well as the customer
					dtFoundRow=dtTargetTable.Rows[iCurrentTargetRow];
					if(dtFoundRow.RowState != DataRowState.Deleted )
					{
						// Checking For Applicable
						if( dtTargetTable.Columns[ "Applicable" ] != null )
						{
							if(xnCurrNode.Attributes["Applicable"] != null)
							{
								if(! (dtFoundRow["Applicable"].ToString().Equals(xnCurrNode.Attributes["Applicable"].Value)))
								{
									dtFoundRow["Applicable"] = xnCurrNode.Attributes["Applicable"].Value;
								}
							}
							else
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}
						else
						{
							if(xnCurrNode.Attributes["Applicable"] != null)
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}

						// Checking For TypeID
						// Some Problem in the Way the data table columns were being created
						// while reading from the XML

						if(dtTargetTable.Columns[ "TypeID" ] != null)
						{
							if(xnCurrNode.Attributes["TypeID"] != null)
							{
								if(! (dtFoundRow["TypeID"].ToString().Equals(xnCurrNode.Attributes["TypeID"].Value)))
								{
									dtFoundRow["TypeID"] = xnCurrNode.Attributes["TypeID"].Value;
								}
							}
							else
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}

						// Updating the TextValue Note that this is also a column
						// So in cases where there is a new Column, we have to add a new Column to the
						// Target Table.
						if(blTagValue ==true)
						{
							// This block will be entered into only of there is a tag value
							// i.e in this way code handles NULL tags in the Xml data
							String ssColumnName = sTableName +TEXTSUBSTRING;

							if(dtTargetTable.Columns[ssColumnName] == null)
							{
								// If the Text Column is not already Present
								// then create a new one

								// New text box is creadted at the moment a new codeplug
								// item is added for a codeplug item
								DataColumn dtTextColumn = new DataColumn(ssColumnName);
								if(dtTextColumn == null)
								{
									CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
									throw exception;
								}
								// SimpleContent makes the value come out as the element's text in
								// the XML view, not as a child element.
								dtTextColumn.ColumnMapping=MappingType.SimpleContent;
								dtTargetTable.Columns.Add(dtTextColumn);
							}

							if(! (dtFoundRow[ssColumnName].ToString().Equals(sTagValue)))
							{
								//Updating the corresponding value
								dtFoundRow[ssColumnName] = sTagValue;
							}
						}

						// the following line of code is a safety code
						// it will probably not be executed
						// otherwise you have to keep in mind
						// this is a read proctected object
						// this can lead to serious problems
						// in the future where we are
						// trying to do operations on the code
						
						if(dtFoundRow != null)
						{
							// Now Accepting the changes - On Confirmation
							dtFoundRow.AcceptChanges();
						}
					}
				}
				else
				{
					// we have to do all the work from the beginning
					// we are creating another XmlNode object
					// the data handling reference is now 
					// changed creating the possibility for 
					// the dtFoundRow to be not synched with
					// our original record
				
					// Appending a record in the existing Xml Table
					// Before we move in this direction we
					//  must ensure that the target xmlNode must be
					//  finalized
					
					MergeExistingTableNewRow(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
			}
			catch(custom_exception.CCustomException exception)
			{
				// Exceptions of the project's own type pass straight up. Only other exceptions get
				// the reset-and-retry below.
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized)
				{
					// This covers the case where the dataset is bound to the XML view, where
					// adding the text column fails. The code works on an unbound copy and repeats
					// the update.
					ResetDataset();
					// search on the new dataset
					MergeUpdateExistingTable(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}
		}


		/// <summary>
		/// This is the dataset-parameter twin used by undo, redo and baseline folding.
		/// </summary>
		private void MergeUpdateExistingTable(ref System.Data.DataSet dsDataSet,ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID,int iListLetID,bool blTagValue,String sTagValue)
		{
			IsDatasetReady();
			try
			{
				// Checking For the exsitance of the XML Node
				DataTable dtTargetTable= dsDataSet.Tables[sTableName];
				
				// This will not happen this function is called only if the Table is found 
				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				//this is the flag used to specify the existance
				// when found matched record
				// We will find out that the corresponding record
				// exsits throbbing in the memory
				bool blRecordExistsInTable=false;

				// This is the Current index of the row in Memory
				int iCurrentTargetRow=-1;
				DataRow dtTargetRow;

				for (int ii=0;ii<dtTargetTable.Rows.Count;ii++)
				{
					dtTargetRow = dtTargetTable.Rows[ii];

					if( dtTargetRow.RowState != DataRowState.Deleted )
					{
						if(blListIDFlag==true)
						{
							if(blListLetIDFlag==true)
							{
								if(dtTargetRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo))==true)
								{
									if(dtTargetRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo))==true)
									{
										blRecordExistsInTable=true;

										iCurrentTargetRow =ii;
										break;
									}
								}
							}
							else
							{
								if(dtTargetRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo))==true)
								{
									blRecordExistsInTable=true;

									iCurrentTargetRow =ii;
									break;
								}
							}
						}
						else
						{
							// Fall Back onto the Apllicable
							blRecordExistsInTable=true;

							// Check XmlNode -> Must be a table level elemnt
							iCurrentTargetRow =ii;
							break;

						}
					}
				}

				// This algorithm is obsolete in the new variable xml schema implementation
				// Except the fact that it may be used for 1 level data handling like merge
				// and record keeping of data of tables like Key Presses 
				
				// It is the customer that guides the associations between two diffrent tables
				// the customer can all so specify the way the table layount should be created
				// if there is any change in the table hierarchy as per the IVN Tree
				
				// this algorithm is not conforming for new structure for the Voice Initials List
				
				// in can be used for software that is still based on the old schema like key presses module
				// here there is no multi level reference of table -> and there is a fixed structure of the main
				// table with lets in the form of a _Id column extending the main table
				
				DataRow dtFoundRow = null;
				if(blRecordExistsInTable ==true)
				{
					// Updating the record found to be present on the data table
					// in this context dtFoundRow is a pointer to the data rows
					// in the dataset we need to be able to do ReadOnly o face prune operations 
					// by us as well as the customer
					dtFoundRow=dtTargetTable.Rows[iCurrentTargetRow];
					if(dtFoundRow.RowState != DataRowState.Deleted )
					{
						// Checking For Applicable
						if( dtTargetTable.Columns[ "Applicable" ] != null )
						{
							if(xnCurrNode.Attributes["Applicable"] != null)
							{
								if(! (dtFoundRow["Applicable"].ToString().Equals(xnCurrNode.Attributes["Applicable"].Value)))
								{
									dtFoundRow["Applicable"] = xnCurrNode.Attributes["Applicable"].Value;
								}
							}
							else
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}
						else
						{
							if(xnCurrNode.Attributes["Applicable"] != null)
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}

						// Checking For TypeID
						// Some Problem in the Way the data table columns were being created
						// while reading from the XML

						if(dtTargetTable.Columns[ "TypeID" ] != null)
						{
							if(xnCurrNode.Attributes["TypeID"] != null)
							{
								if(! (dtFoundRow["TypeID"].ToString().Equals(xnCurrNode.Attributes["TypeID"].Value)))
								{
									dtFoundRow["TypeID"] = xnCurrNode.Attributes["TypeID"].Value;
								}
							}
							else
							{
								CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
								throw exception;
							}
						}

						// Updating the TextValue Note that this is also a column
						// So in cases where there is a new Column, we have to add a new Column to the
						// Target Table.
						if(blTagValue ==true)
						{
							// This block will be entered into only of there is a tag value
							// i.e in this way code handles NULL tags in the Xml data
							String ssColumnName = sTableName +TEXTSUBSTRING;

							if(dtTargetTable.Columns[ssColumnName] == null)
							{
								// If the Text Column is not already Present
								// then create a new one

								// New text box is creadted at the moment a new codeplug
								// item is added for a codeplug item
								DataColumn dtTextColumn = new DataColumn(ssColumnName);
								if(dtTextColumn == null)
								{
									CCustomException exception = CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGE_UPDATE_EXIST_TBL,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
									throw exception;
								}
								dtTextColumn.ColumnMapping=MappingType.SimpleContent;
								// Adding a column to a dataset bound to an XmlDataDocument throws.
								// The catch swaps in a copy and restarts on it. When not bound,
								// the error is swallowed here, and the write to the missing column
								// below then throws into the outer catch.
								try
								{
									dtTargetTable.Columns.Add(dtTextColumn);
								}
								catch(System.Exception)
								{
									if(m_isSynchronized && dsDataSet.Equals(m_dsDataSet))
									{
										ResetDataset(ref dsDataSet);
										MergeUpdateExistingTable(ref dsDataSet,ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
										return;
									}
								}
							}

							if(! (dtFoundRow[ssColumnName].ToString().Equals(sTagValue)))
							{
								//Updating the corresponding value
								dtFoundRow[ssColumnName] = sTagValue;
							}
						}

						// the following line of code is a safety code
						// it will probably not be executed
						// otherwise you have to keep in mind
						// this is a read proctected object
						// this can lead to serious problems
						// in the future where we are
						// trying to do operations on the code
						
						if(dtFoundRow != null)
						{
							// Now Accepting the changes - On Confirmation
							dtFoundRow.AcceptChanges();
						}
					}
				}
				else
				{
					// we have to do all the work from the beginning
					// we are creating another XmlNode object
					// the data handling reference is now 
					// changed creating the possibility for 
					// the dtFoundRow to be not synched with
					// our original record
				
					// Appending a record in the existing Xml Table
					// Before we move in this direction we
					//  must ensure that the target xmlNode must be
					//  finalized
					
					MergeExistingTableNewRow(dsDataSet,ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
			}
			catch(custom_exception.CCustomException exception)
			{
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized && dsDataSet.Equals(m_dsDataSet))
				{
					ResetDataset(ref dsDataSet);
					// search on the new dataset
					MergeUpdateExistingTable(ref dsDataSet,ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}
		}


		// Creating a new Record in an existing Xml Table
		private void MergeExistingTableNewRow(ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID, int iListLetID,bool blTagValue,String sTagValue)
		{
			IsDatasetReady();
			try
			{
				// Checking For the exsitance of the XML Node
				DataTable dtTargetTable= m_dsDataSet.Tables[sTableName];
				
				// This will not happen this function is called only if the Table is found 
				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				// Checking 1 Level above the Current Level
				// Now don't confuse with the Parallel Level that is Target Level

				DataRow dtTargetRow;
				dtTargetRow = dtTargetTable.NewRow();

				// The parent table must already be a parent relation of this table. An update that
				// puts an existing element under a different parent is rejected with 1093.
				XmlNode xnTargetLevel = xnCurrNode.ParentNode;
				String sTargetLevelTableName = xnTargetLevel.Name;

				bool blFlagTarget = false;

				for(int i=0; i<dtTargetTable.ParentRelations.Count; i++)
				{
					if( dtTargetTable.ParentRelations[i].ParentTable.TableName.Equals(sTargetLevelTableName) == true)
					{
						blFlagTarget=true;
					}
				}
				if(blFlagTarget == false)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				DataTable dtTargetLevel= m_dsDataSet.Tables[sTargetLevelTableName];
			
				if(dtTargetLevel==null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				bool blTargetLevelListID = false;
				bool blTargetLevelListLetID = false;

				if(xnTargetLevel.Attributes["ListID"] != null)
				{
					blTargetLevelListID = true;
				}

				if(xnTargetLevel.Attributes["ListLetID"] != null)
				{
					blTargetLevelListLetID = true;
				}

				int iReqLevelParentID=-1;
				bool blFlagReqLevel=false;

				for(int ii=0;ii<dtTargetLevel.Rows.Count;ii++)
				{
					DataRow dtRow = dtTargetLevel.Rows[ii];

					if(dtRow.RowState != DataRowState.Deleted)
					{
						if(blTargetLevelListID == true)
						{
							if(blTargetLevelListLetID == true)
							{
								// iListID/iListLetID belong to the current element but are matched
								// against the parent table. The parent row is found only when
								// parent and child share these values.
								if( dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									if( dtRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) == true)
									{
										iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
										blFlagReqLevel = true;
										break;
									}
								}
							}
							else
							{
								if(dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
									blFlagReqLevel = true;
									break;
								}
							}
						}
						else
						{
							iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
							blFlagReqLevel = true;
							break;
						}
					}
				}

				if(blFlagReqLevel==false)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}


				// Seeing if the Xml Data Table has a Text Column
				if(blTagValue == true)
				{
					// The text column is added before the fill loop so that loop can write the tag
					// value. An element with only child elements adds none.
					if(dtTargetTable.Columns[sTableName+TEXTSUBSTRING] == null)
					{
						DataColumn dtTextColumn =new DataColumn(sTableName+TEXTSUBSTRING);
						if(dtTextColumn == null)
						{
							CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw exception;
						}
						dtTextColumn.ColumnMapping=MappingType.SimpleContent;
						dtTargetTable.Columns.Add(dtTextColumn);
					}
				}


				
				// the function will loop thorugh the records in the table
				// take out the ids the list id , the list letter id ,the control list id for all the records present in the table
				// it will then take out th max value of the id for that column name
				
				// it will perform increaments on that value
				// the record condition is checked on only the parameters as described by the cutomer reference in the xml

				// Creating the new record, so therefore
				// We will set all the fields acording to
				// the current culture 0,1 -> false,true
				// for BOOLEAN types one unit on for INTEGER types
				// TEXTSUBSTRING type is set depending on the datatype of the FIELD -> type of custom

				for (int ii=0;ii<dtTargetTable.Columns.Count;ii++)
				{
					if(dtTargetTable.Columns[ii].ColumnName.Equals("Applicable"))
					{
						// A row created here requires Applicable and TypeID attributes whenever
						// the table has those columns. A missing attribute throws, and that lands
						// in the generic catch below.
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = xnCurrNode.Attributes["Applicable"].Value ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("TypeID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = xnCurrNode.Attributes["TypeID"].Value ;

					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("ListID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iListID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("ListLetID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iListLetID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTargetLevelTableName+IDSUBSTRING))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iReqLevelParentID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTableName+IDSUBSTRING))
					{
						
						// Fixed -D on 26
						//setting up rows is not set as it must be dynamic assignement to no as the calculaliton can only be done when all rows are added
						int iMaxID=0;

						// The new Id is one more than the largest Id among rows that are not
						// deleted. With Ids 0, 2 and 5 the new row gets 6; with no rows it gets 1.
						for(int jj=0;jj<dtTargetTable.Rows.Count;jj++)
						{
							DataRow dtRow = dtTargetTable.Rows[jj];
							
							if(dtRow.RowState != DataRowState.Deleted)
							{	
								if( Convert.ToInt32(dtRow[sTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo) >iMaxID)
								{
									iMaxID = Convert.ToInt32(dtRow[sTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
								}
							}
						}
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = ++iMaxID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTableName+TEXTSUBSTRING))
					{
						// Only when the user is adding items to the table the corresponding value must be set up
						// As in the case of adding simple items it does not become refrence items for faster processing and to cut down on processing time
						if(blTagValue == true)
							dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = sTagValue ;
					}
				}

				// NeedFreshCache tells the XML handler that its cached data no longer matches the
				// dataset. Every path that changes rows calls it.
				dtTargetTable.Rows.Add(dtTargetRow);
				dtTargetRow.AcceptChanges();
				theXmlHandling.NeedFreshCache();
			}
			catch(custom_exception.CCustomException exception)
			{
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized)
				{
					ResetDataset();
					// search on the new dataset
					MergeExistingTableNewRow(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}
		}

		// Creating a new Record in an existing Xml Table
		private void MergeExistingTableNewRow(System.Data.DataSet dsDataSet,ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID, int iListLetID,bool blTagValue,String sTagValue)
		{
			IsDatasetReady();
			try
			{
				// Checking For the exsitance of the XML Node
				DataTable dtTargetTable= dsDataSet.Tables[sTableName];
				
				// This will not happen this function is called only if the Table is found 
				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1095,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				// Checking 1 Level above the Current Level
				// Now don't confuse with the Parallel Level that is Target Level

				DataRow dtTargetRow;
				dtTargetRow = dtTargetTable.NewRow();

				XmlNode xnTargetLevel = xnCurrNode.ParentNode;
				String sTargetLevelTableName = xnTargetLevel.Name;

				bool blFlagTarget = false;

				for(int i=0; i<dtTargetTable.ParentRelations.Count; i++)
				{
					if( dtTargetTable.ParentRelations[i].ParentTable.TableName.Equals(sTargetLevelTableName) == true)
					{
						blFlagTarget=true;
					}
				}
				if(blFlagTarget == false)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				DataTable dtTargetLevel= dsDataSet.Tables[sTargetLevelTableName];
			
				if(dtTargetLevel==null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				bool blTargetLevelListID = false;
				bool blTargetLevelListLetID = false;

				if(xnTargetLevel.Attributes["ListID"] != null)
				{
					blTargetLevelListID = true;
				}

				if(xnTargetLevel.Attributes["ListLetID"] != null)
				{
					blTargetLevelListLetID = true;
				}

				int iReqLevelParentID=-1;
				bool blFlagReqLevel=false;

				for(int ii=0;ii<dtTargetLevel.Rows.Count;ii++)
				{
					DataRow dtRow = dtTargetLevel.Rows[ii];

					if(dtRow.RowState != DataRowState.Deleted)
					{
						if(blTargetLevelListID == true)
						{
							if(blTargetLevelListLetID == true)
							{
								if( dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									if( dtRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) == true)
									{
										iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
										blFlagReqLevel = true;
										break;
									}
								}
							}
							else
							{
								if(dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
									blFlagReqLevel = true;
									break;
								}
							}
						}
						else
						{
							iReqLevelParentID = Convert.ToInt32(dtRow[sTargetLevelTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
							blFlagReqLevel = true;
							break;
						}
					}
				}

				if(blFlagReqLevel==false)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}


				// Seeing if the Xml Data Table has a Text Column
				if(blTagValue == true)
				{
					if(dtTargetTable.Columns[sTableName+TEXTSUBSTRING] == null)
					{
						DataColumn dtTextColumn =new DataColumn(sTableName+TEXTSUBSTRING);
						if(dtTextColumn == null)
						{
							CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGE_EXST_TBL_NEWROW,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw exception;
						}
						dtTextColumn.ColumnMapping=MappingType.SimpleContent;
						dtTargetTable.Columns.Add(dtTextColumn);
					}
				}


				
				// the function will loop thorugh the records in the table
				// take out the ids the list id , the list letter id ,the control list id for all the records present in the table
				// it will then take out th max value of the id for that column name
				
				// it will perform increaments on that value
				// the record condition is checked on only the parameters as described by the cutomer reference in the xml

				// Creating the new record, so therefore
				// We will set all the fields acording to
				// the current culture 0,1 -> false,true
				// for BOOLEAN types one unit on for INTEGER types
				// TEXTSUBSTRING type is set depending on the datatype of the FIELD -> type of custom

				for (int ii=0;ii<dtTargetTable.Columns.Count;ii++)
				{
					if(dtTargetTable.Columns[ii].ColumnName.Equals("Applicable"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = xnCurrNode.Attributes["Applicable"].Value ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("TypeID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = xnCurrNode.Attributes["TypeID"].Value ;

					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("ListID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iListID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals("ListLetID"))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iListLetID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTargetLevelTableName+IDSUBSTRING))
					{
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = iReqLevelParentID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTableName+IDSUBSTRING))
					{
						
						// Fixed -D on 26
						//setting up rows is not set as it must be dynamic assignement to no as the calculaliton can only be done when all rows are added
						int iMaxID=0;

						for(int jj=0;jj<dtTargetTable.Rows.Count;jj++)
						{
							DataRow dtRow = dtTargetTable.Rows[jj];
							
							if(dtRow.RowState != DataRowState.Deleted)
							{	
								if( Convert.ToInt32(dtRow[sTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo) >iMaxID)
								{
									iMaxID = Convert.ToInt32(dtRow[sTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
								}
							}
						}
						dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = ++iMaxID ;
					}
					else if(dtTargetTable.Columns[ii].ColumnName.Equals(sTableName+TEXTSUBSTRING))
					{
						// Only when the user is adding items to the table the corresponding value must be set up
						// As in the case of adding simple items it does not become refrence items for faster processing and to cut down on processing time
						if(blTagValue == true)
							dtTargetRow[dtTargetTable.Columns[ii].ColumnName] = sTagValue ;						
					}
				}

				dtTargetTable.Rows.Add(dtTargetRow);
				dtTargetRow.AcceptChanges();	
				theXmlHandling.NeedFreshCache();
			}
			catch(custom_exception.CCustomException exception)
			{
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized && dsDataSet.Equals(m_dsDataSet))
				{
					// The retry after a reset works on m_dsDataSet, so it is made only when that
					// is the dataset passed in.
					ResetDataset();
					// search on the new dataset
					MergeExistingTableNewRow(ref xnCurrNode,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}
		}


		// Creating a New Table For an XML Node
		private void MergeCreateNewTable(ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID,int iListLetID,bool blTagValue,String sTagValue)
		{

			IsDatasetReady();

			try
			{
				if(m_dsDataSet.Tables[sTableName] != null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1096,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				// The XML parent element names the parent table. Because ProcessMergeNode walks
				// parents before children, the parent table and its row must already exist by now,
				// or exception 1093 is thrown.
				XmlNode xnTarget = xnCurrNode.ParentNode;
				String sTargetTableName = xnTarget.Name;
				DataTable dtTargetTable= m_dsDataSet.Tables[sTargetTableName];

				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				int iParentID=-1;

				bool blTargetListID = false;
				bool blTargetListLetID = false;

				if(xnTarget.Attributes["ListID"] != null)
				{
					blTargetListID = true;
				}

				if(xnTarget.Attributes["ListLetID"] != null)
				{
					blTargetListLetID = true;
				}

				// Target Row will be the row from which the new xml data will
				// be sprouting
				bool blFlag = false;

				// Picks the parent row that will own the new table's first row. ListID/ListLetID
				// are tested only when the parent element carries them. With neither attribute,
				// the first row that is not deleted is taken.
				for(int ii=0;ii<dtTargetTable.Rows.Count;ii++)
				{
					DataRow dtRow = dtTargetTable.Rows[ii];

					if(dtRow.RowState != DataRowState.Deleted)
					{
						if(blTargetListID == true)
						{
							if(blTargetListLetID == true)
							{
								// The stored values are compared by object.Equals against a
								// string. This only matches when the column holds strings, as
								// columns read from XML without a schema do.
								if( dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									if( dtRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) == true)
									{
										iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
										blFlag = true;
										break;
									}
								}
							}
							else
							{
								if(dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
									blFlag = true;
									break;
								}
							}
						}
						else
						{
							iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
							blFlag = true;
							break;
						}
					}
				}

				if(blFlag==false)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				DataTable dtTargetLevel = new DataTable(sTableName);

				if(dtTargetLevel == null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				
				// Sprouting the JUNK columns in the new datatable
				bool blFlagHaveChild=false;

				for(int ii=0;ii<xnCurrNode.ChildNodes.Count;ii++)
				{
					if(xnCurrNode.ChildNodes[ii].NodeType.Equals(XmlNodeType.Element))
					{
						blFlagHaveChild=true;
					}
				}
				// An <name>_Id column is added only when the element has child elements. Later
				// child tables link to this table through that column.
				if(blFlagHaveChild==true)
				{
					DataColumn dtNewColumn = new DataColumn(sTableName+IDSUBSTRING);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtNewColumn.ColumnMapping=MappingType.Element;
					dtTargetLevel.Columns.Add(dtNewColumn);

				}
				
				// Each attribute of the element becomes a column. Only Applicable, TypeID and
				// ListID get values in the fill loop below; any other attribute column stays null
				// in the first row.
				for(int ii=0;ii<xnCurrNode.Attributes.Count;ii++)
				{
					DataColumn dtNewColumn= new DataColumn(xnCurrNode.Attributes[ii].Name);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtNewColumn.ColumnMapping=MappingType.Element;
					dtTargetLevel.Columns.Add(dtNewColumn);
				}

				if(blTagValue ==true)
				{
					DataColumn dtNewColumn = new DataColumn(sTableName+TEXTSUBSTRING);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					
					dtNewColumn.ColumnMapping=MappingType.Element;
					dtTargetLevel.Columns.Add(dtNewColumn);

				}



				
				{
				// The <parent>_Id column is the foreign key back to the parent row. It must exist
				// before the relation below is built.
				DataColumn dtNewColumn= new DataColumn(sTargetTableName+IDSUBSTRING);
				if(dtNewColumn==null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				dtNewColumn.ColumnMapping=MappingType.Element;
				dtTargetLevel.Columns.Add(dtNewColumn);
				}

				m_dsDataSet.Tables.Add(dtTargetLevel);

				DataColumn dtChildColumn = dtTargetTable.Columns[sTargetTableName+IDSUBSTRING];
				DataColumn dtParentColumn= dtTargetLevel.Columns[sTargetTableName+IDSUBSTRING];
				// The relation needs both columns to have the same type. This column is created
				// untyped, so it copies the type from the parent's key column.
				dtParentColumn.DataType = dtChildColumn.DataType;

				System.Type dtType= dtParentColumn.DataType;
				String sType = dtType.ToString();


				// DataRelation takes the parent column first. Here that is the existing table's
				// key column, so the new table becomes the child.
				DataRelation rRelation = new DataRelation(String.Empty,dtChildColumn,dtParentColumn);
				if(rRelation == null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				// A nested relation makes the XML view write the child rows inside their parent
				// element. This keeps the XML layout the same as the update documents.
				rRelation.Nested = true;
				dtTargetLevel.ParentRelations.Add(rRelation);

				DataRow  dtTargetRow= dtTargetLevel.NewRow();
				for(int ii=0;ii<dtTargetLevel.Columns.Count;ii++)
				{
					if(dtTargetLevel.Columns[ii].ColumnName.Equals("Applicable"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = xnCurrNode.Attributes["Applicable"].Value ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals("TypeID"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = xnCurrNode.Attributes["TypeID"].Value ;

					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals("ListID"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = iListID ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTargetTableName+IDSUBSTRING))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = iParentID ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTableName+IDSUBSTRING))
					{
						// For the obvious cause,the first ID in the table will always be 0 
						// Fixed - D in 26
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] =0 ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTableName+TEXTSUBSTRING))
					{
						// Enter a tag value for data nodes that have a text nature,
						// such as remarks and description fields, which may
						// need text on the first entrance.
						if(blTagValue == true)
							dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = sTagValue ;
					}
				}

				dtTargetLevel.Rows.Add(dtTargetRow);
				// AcceptChanges leaves the row Unchanged. Later deletions then remove it at once,
				// and no pending change is carried into the next Copy.
				dtTargetRow.AcceptChanges();		
				theXmlHandling.NeedFreshCache();
			}
			catch(custom_exception.CCustomException exception)
			{
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized)
				{
					// ResetDataset returns at once unless m_isSynchronized is set. The retry
					// therefore runs at most once per bound dataset, because ResetDataset clears
					// that flag.
					ResetDataset();
					// search on the new dataset
					MergeCreateNewTable(ref xnCurrNode ,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}

			return ;
		}

		// Creating a New Table For an XML Node
		private void MergeCreateNewTable(ref System.Data.DataSet dsDataSet,ref XmlNode xnCurrNode,String sTableName,bool blListIDFlag,bool blListLetIDFlag,int iListID,int iListLetID,bool blTagValue,String sTagValue)
		{

			// Same as the other MergeCreateNewTable, but it builds the table in the given dataset.
			// Undo, redo and the folding of old batches into the baseline call it, and they never
			// touch m_dsDataSet.
			IsDatasetReady();

			try
			{
				if(dsDataSet.Tables[sTableName] != null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1096,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				XmlNode xnTarget = xnCurrNode.ParentNode;
				String sTargetTableName = xnTarget.Name;
				DataTable dtTargetTable= dsDataSet.Tables[sTargetTableName];

				if(dtTargetTable==null)
				{
					CCustomException exception = CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				int iParentID=-1;

				bool blTargetListID = false;
				bool blTargetListLetID = false;

				if(xnTarget.Attributes["ListID"] != null)
				{
					blTargetListID = true;
				}

				if(xnTarget.Attributes["ListLetID"] != null)
				{
					blTargetListLetID = true;
				}

				// Target Row will be the row from which the new xml data will
				// be sprouting
				bool blFlag = false;

				for(int ii=0;ii<dtTargetTable.Rows.Count;ii++)
				{
					DataRow dtRow = dtTargetTable.Rows[ii];

					if(dtRow.RowState != DataRowState.Deleted)
					{
						if(blTargetListID == true)
						{
							if(blTargetListLetID == true)
							{
								if( dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									if( dtRow["ListLetID"].Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) == true)
									{
										iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
										blFlag = true;
										break;
									}
								}
							}
							else
							{
								if(dtRow["ListID"].Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) == true)
								{
									iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
									blFlag = true;
									break;
								}
							}
						}
						else
						{
							iParentID = Convert.ToInt32(dtRow[sTargetTableName+IDSUBSTRING],NumberFormatInfo.InvariantInfo);
							blFlag = true;
							break;
						}
					}
				}

				if(blFlag==false)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1093,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				DataTable dtTargetLevel = new DataTable(sTableName);

				if(dtTargetLevel == null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}

				
				// Sprouting the JUNK columns in the new datatable
				bool blFlagHaveChild=false;

				for(int ii=0;ii<xnCurrNode.ChildNodes.Count;ii++)
				{
					if(xnCurrNode.ChildNodes[ii].NodeType.Equals(XmlNodeType.Element))
					{
						blFlagHaveChild=true;
					}
				}
				if(blFlagHaveChild==true)
				{
					DataColumn dtNewColumn = new DataColumn(sTableName+IDSUBSTRING);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtTargetLevel.Columns.Add(dtNewColumn);
				}

				for(int ii=0;ii<xnCurrNode.Attributes.Count;ii++)
				{
					DataColumn dtNewColumn= new DataColumn(xnCurrNode.Attributes[ii].Name);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtTargetLevel.Columns.Add(dtNewColumn);
				}

				if(blTagValue ==true)
				{
					DataColumn dtNewColumn = new DataColumn(sTableName+TEXTSUBSTRING);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtNewColumn.ColumnMapping=MappingType.Element;

					dtTargetLevel.Columns.Add(dtNewColumn);
				}



				
				{
					DataColumn dtNewColumn= new DataColumn(sTargetTableName+IDSUBSTRING);
					if(dtNewColumn==null)
					{
						CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw exception;
					}
					dtNewColumn.ColumnMapping=MappingType.Element;
					dtTargetLevel.Columns.Add(dtNewColumn);
				}

				dsDataSet.Tables.Add(dtTargetLevel);

				
				DataColumn dtChildColumn = dtTargetTable.Columns[sTargetTableName+IDSUBSTRING];
				DataColumn dtParentColumn= dtTargetLevel.Columns[sTargetTableName+IDSUBSTRING];
				dtParentColumn.DataType = dtChildColumn.DataType;

				System.Type dtType= dtParentColumn.DataType;
				String sType = dtType.ToString();


				DataRelation rRelation = new DataRelation(String.Empty,dtChildColumn,dtParentColumn);
				if(rRelation == null)
				{
					CCustomException exception= CCustomExceptionHandler.CreateException(1042,GetType().ToString(),FTN_MERGECREATENEWTABLE,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw exception;
				}
				rRelation.Nested = true;
				dtTargetLevel.ParentRelations.Add(rRelation);

				DataRow  dtTargetRow= dtTargetLevel.NewRow();
				for(int ii=0;ii<dtTargetLevel.Columns.Count;ii++)
				{
					if(dtTargetLevel.Columns[ii].ColumnName.Equals("Applicable"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = xnCurrNode.Attributes["Applicable"].Value ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals("TypeID"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = xnCurrNode.Attributes["TypeID"].Value ;

					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals("ListID"))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = iListID ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTargetTableName+IDSUBSTRING))
					{
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = iParentID ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTableName+IDSUBSTRING))
					{
						// For the obvious cause,the first ID in the table will always be 0 
						// Fixed - D in 26
						dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] =0 ;
					}
					else if(dtTargetLevel.Columns[ii].ColumnName.Equals(sTableName+TEXTSUBSTRING))
					{
						if(blTagValue == true)
							dtTargetRow[dtTargetLevel.Columns[ii].ColumnName] = sTagValue ;
					}
				}

				dtTargetLevel.Rows.Add(dtTargetRow);
				dtTargetRow.AcceptChanges();		
				theXmlHandling.NeedFreshCache();
			}
			catch(custom_exception.CCustomException exception)
			{
				throw exception;
			}
			catch(Exception ex)
			{
				//now found the situation where we need to 
				//take an action according to the value of 
				//Sync variable
		
				if(m_isSynchronized && dsDataSet.Equals(m_dsDataSet))
				{
					// Only the live dataset is bound to the view, so only it is rebound to an
					// unbound copy and retried. On any other dataset the error would repeat on
					// every copy.
					ResetDataset(ref dsDataSet);
					// search on the new dataset
					MergeCreateNewTable(ref dsDataSet,ref xnCurrNode ,sTableName,blListIDFlag,blListLetIDFlag,iListID,iListLetID,blTagValue,sTagValue);
				}
				else
				{
					CCustomExceptionHandler.HandleE(ex);
				}
			}

			return ;
		}

		// Commit Changes made to the local Dataset
		public void CommitDataChanges()	
		{
			IsDatasetReady();

			if(m_dsDataSet != null)
				m_dsDataSet.AcceptChanges();
		}

		//Clearing the Undo/ Redo data
		public void ClearChangeLog()
		{
			m_colChanges.Clear();
			m_colRedo.Clear();
			m_UndoChangeSteps.Clear();
			m_RedoChangeSteps.Clear();
			// A copy is needed because undo replays on the baseline and would otherwise change the
			// live data.
			m_UndoRedoDataSet = m_dsDataSet.Copy();
			m_currentSteps=0;				
		}

		public string printDataSet()
		{
			return String.Empty;
		}
	} // Class Ends here
} // namespace CPServices
