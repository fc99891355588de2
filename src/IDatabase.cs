namespace cpservices
{
    using System;
    using System.Collections;
    using CommunicationController;
    using constants;

	/// <summary>
	/// This interface describe the operations offered by Database component
	/// </summary>
	public interface IDatabase
	{
        #region Upload/Download methods
        /// <summary>
        /// This operation is used to Read radio codeplug
        /// </summary>
        /// <param name = "Communication" >Communication Controller </param>
        /// <param name = "RetrievedXML" >Retrieved XML Codeplug from device </param>
        /// <param name="AutoCorrectionReq">Whether CPS has autocorrected the Dauly Busy Timer Attribute of any TG.</param>
        /// <param name="pfSetProgressBar">Delegate for Method to enable/disable the Progress Bar.</param>
        /// <returns>void</returns>
        void ReadDevice (IRadioCodeplugController Communication, ref string RetrievedXML, ref bool AutoCorrectionReq,
                         CCPTags.SetProgressBar pfSetProgressBar);

        /// <summary>
        /// This operation is used to Write radio codeplug
        /// </summary>
        /// <param name = "Communication" >Communication Controller </param>
        /// <param name="pfSetProgressBar">Delegate for Method to enable/disable the Progress Bar.</param>
        /// <param name="clone">Clone in Progress.</param>
        /// <returns>void</returns>
        void WriteDevice (IRadioCodeplugController Communication, CCPTags.SetProgressBar pfSetProgressBar, bool clone);


        /// <summary>
        /// Reports whether a write can go ahead for this controller and clone mode, without writing
        /// anything.
        /// </summary>
        bool CanWriteDevice(IRadioCodeplugController Communication, bool clone);

        /// <summary>
        /// This operation is used to Clone Radio Device
        /// </summary>
        /// <param name = "Communication" >Communication Controller </param>
        /// <param name="pfSetProgressBar">Delegate for Method to enable/disable the Progress Bar.</param>
        /// <returns>void</returns>
        /// <exception cref="CCustomException">CCustomException</exception>
        void CloneDevice (IRadioCodeplugController Communication, CCPTags.SetProgressBar pfSetProgressBar);

        #endregion

        #region Read/Write methods
        /// <summary>
        /// This operation is used to read the archive before updating it
        /// </summary>
        /// <param name="PathAndFileName">Path and File Name</param>
        void ReadArchive(string PathAndFileName);

        /// <summary>
        /// This operation is used to write the entire archive to the disk
        /// </summary>
        /// <param name="PathAndFileName">Path and File Name</param>
        void WriteArchive(string PathAndFileName);
        #endregion

        #region Add/Delete/Modify/Get methods
        /// <summary>
		/// This operation is used to add a particular item of the archive
		/// </summary>
		/// <param name="TagName">TagName of the item to add.</param>
		/// <param name="ListID">ListID of the item to add.</param>
		/// <param name="AddedID">The TypeId and ListId for the types that were
		/// added.</param>
        void Add(string TagName, ArrayList ListID, ref ArrayList AddedID);

        /// <summary>
        /// This operation is used to delete a particular item from the archive
        /// </summary>
        /// <param name="TagName">Tag Name of descriptor </param>
        /// <param name="ListID">ListID </param>
        /// <param name="ListLetID">ListLetID</param>
        void Delete(string TagName, ArrayList ListID, ArrayList ListLetID);

		/// <summary>
		/// This operation is used to retrieve a Item from Application Archive
		/// </summary>
		/// <param name="TagName">Name of the Type.</param>
		/// <param name="ListID">ID for the combo box.</param>
		/// <param name="ListLetID">Stores the list letter ID value</param>
		/// <param name="XMLbuffer">XmlDoc in the format of string.</param>
        void RetrieveItem(ArrayList TagName, ArrayList ListID, ArrayList ListLetID, ref string XMLbuffer);

        /// <summary>
        /// This method is used to modify particular items of the archive
        /// </summary>
        /// <param name="XMLbuffer">XML Buffer</param>
        void ModifyItem(ref string XMLbuffer);

		/// <summary>
		/// This operation is used to retrieve the XML Document of Complete Radio Codeplug
		/// </summary>
        /// <param name="XMLbuffer">XML Document in the format of string.</param>
        void GetDocument(ref string XMLbuffer);

        /// <summary>
        /// This operation is used to check whether password needs to be entered
        /// before sending the codeplug.
        /// </summary>
        /// <param name="Communication">Communication Controller </param>
        /// <param name="TargetDevice">Target Device</param>
        /// <param name="PasswordRequired">True if a password is required.</param>
        void IsPasswordRequired(IRadioCodeplugController Communication, ushort TargetDevice, ref bool PasswordRequired);

		/// <summary>
		/// This operation is used to check whether password being entered is
		/// valid or not
		/// </summary>
        void ValidatePassword(string Password, ushort TargetDevice, ref bool ValidPassword);

        /// <summary>
        /// This method is used to retrieve Range of data.
        /// </summary>
        /// <param name="TagName">TagName of the Item</param>
        /// <param name="ListID">ListID of the Type.</param>
        /// <param name="ListLetID">List Letter ID value</param>
        /// <param name="XMLbuffer">XMLbuffer containing the data.</param>
        void RetrieveRange(ArrayList TagName, ArrayList ListID, ArrayList ListLetID, 
                                bool CurrentChoiceOnly, ref string XMLbuffer);

        /// <summary>
        /// This method provides Move action on the item in the Arraylist depending upon the TagName
        /// </summary>
        /// <param name="TagName">TagName of the Item</param>
        /// <param name="SourceListID"> Source ListID </param>
        /// <param name="DestinationListID"> Destination ListID </param>
        /// <param name="SourceListLetID">Source ListLetID</param>
        /// <param name="DestinationListLetID">Destination ListLetID</param>
        void Move(string TagName, ushort SourceListID, ushort DestinationListID, 
            ushort SourceListLetID, ushort DestinationListLetID);
        #endregion

        #region Paste methods
        /// <summary>
		/// This operation is used to paste the item in the Radio Codeplug
		/// </summary>
        /// <param name="addedID">AddedID</param>
        /// <param name="XMLBuffer">XML Buffer</param>
		/// <param name="typeName">TypeName</param>
		/// <param name="pasteOnSameArchive">Determines the Paste is occuring within the same 
		/// CPS Instance. It will be False, except for cut and it will be True.</param>
		/// <param name="isCut">Cut and Paste</param>
		/// <exception cref="CCustomException">CCustomException</exception>
		void PasteItem(ref int addedID, ref string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut);
		#endregion

		#region Undo/Redo methods
		/// <summary>
		/// This operation is used to Get the Undo Level
		/// </summary>
		/// <param name="Undo">Undo level.</param>
        /// <param name="Redo">Redo level.</param>
        void GetUndoRedoLevel(ref ushort Undo, ref ushort Redo);
		#endregion

        #region Get Update/Product methods
        /// <summary>
        /// This operation is used to get update information (Major and Minor version)
        /// </summary>
        /// <param name="Communication">Communication Controller </param>
        /// <param name="UpdateType">Update Type </param>
        void GetUpdateInfo(IRadioCodeplugController Communication, ref ushort UpdateType);

        /// <summary>
        /// This method gets the product information.
        /// </summary>
        /// <param name="ProductName">Full product name.</param>
        /// <param name="Model">Model Number without the hyphen.</param>
        void GetProductInfo(ref string ProductName, ref string Model);

        /// <summary>
        /// Gets the String form of the image.
        /// </summary>
        /// <param name="TagName">TagName for which images needs to be retrieved</param>
        /// <param name="ImageInResource">Base64 encoded bmp embedded in the resource file.</param>
        /// <param name="ImageInFile">Base64 encoded bmp from cp file.</param>
        void GetImageInfo(string TagName, ref string ImageInResource, ref string ImageInFile);
        #endregion

        #region Avail methods
        /// <summary>
        /// This operation is used to Get Avail for particular objects
        /// </summary>
        /// <param name="sTagName">TagName of the item in tree</param>
        /// <param name="sType">Type of the Avail State</param>
        /// <param name="blAvail">If True - available; otherwise not</param>
        void GetAvail(string sTagName, string sType, out bool blAvail);

        /// <summary>
        /// This operation enables/disables Tree Node based on the isValid argument.
        /// </summary>
        /// <param name="strTnTag">Represents Tree Node Tag</param>
        /// <param name="bValid">Represents if the Tree Node is valid or not.</param>
        void GetTreeNodeAvail(string strTnTag, out bool bValid);

        /// <summary>
        /// This operation is used to Get Avail for particular items, switching\n
        /// algorithm is based on the TagName
        /// </summary>
        /// <param name="strTagName">TagName of the Attribute in the MDF: should be Feature, which is a list atribute, but\n
        /// will match any attribute whose tag name is feature.</param>
        /// <param name="strValueRange">Value Ranges to be used in determining enabled state: one or more
        /// values either as a list separated by "," or a range where "~" is the termonologyy designating a range. \n
        /// Also the "-" and "+" designate less than and greater than values respectively.</param>
        /// <param name="blEnabled">State of the enabled for the item: true enabled; otherwise disabled</param>
        void GetMDFFdEnabled(string strTagName, string strValueRange, out bool blEnabled);
        #endregion

		#region generic methods
        /// <summary>
		/// This operation is used to close the archive
		/// </summary>
		void Close();

		/// <summary>
		/// This operation is used to Undo Update
		/// </summary>
		void Undo();

		/// <summary>
		/// This operation is used to Redo Update
		/// </summary>
		void Redo();

		/// <summary>
		/// This operation is used in Recover Codeplug
        /// </summary>
        void RecoverCP(string sCPDoc);

		/// <summary>
		///This operation is used to End Multiple Updates.
		/// </summary>
		void EndUpdates();

        /// <summary>
        /// This operation is used to Get the Radio Type
        /// </summary>
        /// <returns>void</returns>
        void GetRadioType(string sModelNum, ref string sRadioType);


        /// <summary>
        /// This operation is used to Start a Transaction when a
        /// series operations will take place in quick succession
        /// </summary>
        void BeginTransaction();


        /// <summary>
        /// This operation signifies the successful completion of
        /// every task that makes up the transaction
        /// </summary>
        void CommitTransaction();
		#endregion
    }
};
