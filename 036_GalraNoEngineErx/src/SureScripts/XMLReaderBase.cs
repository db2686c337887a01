/*
 * Turns the XML of received prescription messages into the engine's contract objects: the routing
 * header, prescriber, patient, pharmacy, benefits, medication and directory data. Most readers
 * take an element plus a namespace manager, a prefix alias and a base XPath. They find
 * sub-elements either by appending "/{alias}:Child" to that base path or by looking up a direct
 * child by name. Most leaf text goes through GetNodeText, which returns an empty string for a
 * missing node. The enrollment type given to the constructor is the only state; it picks the
 * legacy or Version8 header layout and decides whether transaction support is read. Most readers
 * create their result first and absorb any exception, so callers get an object filled up to the
 * point of failure rather than an error.
 */
using System;
using System.Xml;
using System.Collections;

namespace GalraNo.Engine.Erx.SureScripts
{
	/// <summary>
	/// Holds no state besides the enrollment type, which is set only in the constructors, so one
	/// instance can serve any number of reads of the same message layout.
	/// </summary>
	public class XMLReaderBase
	{

		/// <summary>
		/// Defaults to Legacy, so ReadHeader takes the Authentication/Security branch and the
		/// prescriber and two-argument pharmacy readers skip TransactionSupport.
		/// </summary>
		public XMLReaderBase()
            : this(GalraNo.Contract.Erx.enumEnrollmentType.Legacy)
		
		{
		}

        /// <summary>
        /// Selects the message layout. Only Legacy and Version8 are tested; any other value makes
        /// ReadHeader skip both layout blocks but still read MessageID, RelatesToMessageID and
        /// SentTime.
        /// </summary>
        private GalraNo.Contract.Erx.enumEnrollmentType meERxProvider = GalraNo.Contract.Erx.enumEnrollmentType.Legacy;

        /// <summary>
        /// Version8 switches ReadHeader to namespaced XPath lookups and turns on ServiceLevel
        /// parsing in ReadPrescriber and the two-argument ReadPharmacy.
        /// </summary>
        public XMLReaderBase(GalraNo.Contract.Erx.enumEnrollmentType Type)
		{
            meERxProvider = Type;
		}

		/// <summary>
		/// Expects the Header element and returns a RoutingInfo even when node is null, in which
		/// case nothing is filled. The layout-specific part is read first, then MessageID,
		/// RelatesToMessageID and SentTime in that order.
		/// </summary>
		public RoutingInfo ReadHeader(XmlNode node)
		{
			RoutingInfo routeInfo = null;
			try
			{
				routeInfo = new RoutingInfo();
				if(node != null)
				{
					routeInfo.To = GetNodeText(node, "To");
					routeInfo.From = GetNodeText(node,"From");
                    if(meERxProvider == GalraNo.Contract.Erx.enumEnrollmentType.Legacy)
					{
                        // Authentication is checked before Security; when neither is present,
                        // LoginId and Password keep whatever values RoutingInfo gives them.
                        if (node["Authentication"] != null)
						{
							//	means this is version 7
							routeInfo.LoginId = GetNodeText(node["Authentication"], "LoginID");
							routeInfo.Password = GetNodeText(node["Authentication"], "Password");
                        }
                        else if (node["Security"] != null)
						{
							//	means this is version 8 with a security token
							routeInfo.LoginId = GetNodeText(node["Security"]["UsernameToken"], "Username");
							routeInfo.Password = GetNodeText(node["Security"]["UsernameToken"], "Password");

						}
						
						// GetNodeText yields String.Empty for a missing LoginID or Password, so a
						// present but empty credentials block leaves this false.
						routeInfo.AuthenticateInd = (routeInfo.LoginId != String.Empty || routeInfo.Password != String.Empty);
						// Only the presence of TestIndicator counts and its content is never read,
						// so even an empty TestIndicator element marks a test message.
						routeInfo.TestMessageInd = (node["TestIndicator"] == null) ? false : true;
					

						routeInfo.SMSVersion = GetNodeText(node, "SMSVersion");
						// If AppVersion is missing, GetNodeText receives null and each of these
						// three fields becomes an empty string.
						routeInfo.AppVersion.ApplicationVersion = GetNodeText(node["AppVersion"], "ApplicationVersion");
						routeInfo.AppVersion.AppName = GetNodeText(node["AppVersion"], "AppName");
						routeInfo.AppVersion.VendorName = GetNodeText(node["AppVersion"], "VendorName");
					}
                    else if (meERxProvider  == GalraNo.Contract.Erx.enumEnrollmentType.Version8)
					{
						// The prefix def is bound to the header's own namespace so the XPath below
						// can match namespaced elements, which unprefixed XPath names would not
						// find.
						XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);
						nsmgr.AddNamespace("def", node.NamespaceURI);
						nsmgr.PushScope(); //only msg\hdr good enough for other elements
						// Unlike the legacy TestIndicator, here the text must be exactly 1; any
						// other value or a missing TestMessage gives false.
						routeInfo.TestMessageInd = (GetNodeText(node, "TestMessage") == "1") ? true : false;

						// These paths start at the document root, so they locate Message/Header of
						// the owning document whatever element was passed; a path that matches
						// nothing still yields an empty SecurityEntity or MailBox.
						routeInfo.Sender = ReadSecurity(node.SelectSingleNode("/def:Message/def:Header/def:Security/def:Sender", nsmgr));
						routeInfo.Receiver = ReadSecurity(node.SelectSingleNode("/def:Message/def:Header/def:Security/def:Receiver", nsmgr));
						routeInfo.MailBox = ReadMailbox(node.SelectSingleNode("/def:Message/def:Header/def:Mailbox", nsmgr));
					}

					// new Guid throws on empty or malformed text; the catch then returns routeInfo
					// without RelatesToMessageId and SentTime, because they are read after this
					// line.
					routeInfo.MessageId = new Guid(GetNodeText(node,"MessageID"));
					routeInfo.RelatesToMessageId = GetNodeText(node, "RelatesToMessageID");
					routeInfo.SentTime = Utility.ConvertToDate(GetNodeText(node, "SentTime"));
				}
			}
			catch(Exception)
			{}

			return routeInfo;
		}

        /// <summary>
        /// Read the MailBox
        /// </summary>
		private MailBox ReadMailbox(XmlNode Node)
		{
			MailBox mailBox = null;
			try
			{
				mailBox = new MailBox();
				// A null Node, such as an XPath lookup that matched nothing, gives an empty
				// MailBox rather than null.
				if(Node != null)
				{
					mailBox.MailboxID = GetNodeText(Node, "MailboxID");
					mailBox.AcknowledgementID = GetNodeText(Node, "AcknowledgementID");
					mailBox.DeliveredID = GetNodeText(Node, "DeliveredID");
				}
				
			}
			catch(Exception)
			{}

			return mailBox;
		}

        /// <summary>
        /// Read SecurityEntity node
        /// </summary>
		private SecurityEntity ReadSecurity(XmlNode Node)
		{
			SecurityEntity security = null;
			try
			{
				// No null check is needed here because GetNodeText returns an empty string for a
				// null Node, so a missing Sender or Receiver gives a SecurityEntity with empty
				// identifications.
				security = new SecurityEntity();
				security.SecondaryIdentification = GetNodeText(Node, "SecondaryIdentification");
				security.TertiaryIdentification = GetNodeText(Node, "TertiaryIdentification");
			}
			catch(Exception)
			{}

			return security;
		}

		/// <summary>
		/// Generic function which reads the contents of an XML node.
		/// </summary>
		/// <param name="Node">Mother node</param>
		/// <param name="NodeName">Name of the node under parent node to fetch the contents from</param>
		/// <returns>String which is content of the child node specified</returns>
		private string GetNodeText(XmlNode Node, string NodeName)
		{
			try
			{
				// The indexer returns the first child element whose qualified name equals
				// NodeName, so a prefixed child such as x:To does not match To. InnerText joins
				// the text of all descendants, so a child holding nested elements with text A and
				// B returns "AB".
				if(Node != null && Node[NodeName] != null)
				{
					return Node[NodeName].InnerText;
				}
				
				return string.Empty;
			}
			catch(Exception)
			{}
	
			return string.Empty;
		}
        

		/// <summary>
		/// Generic function which reads the contents of an XML node.
		/// </summary>
		/// <param name="Node">Mother node</param>
		/// <param name="NodeName">Name of the node under parent node to fetch the contents from</param>
		/// <returns>String which is content of the child node specified</returns>
		private string GetElementText(XmlElement Node, string NodeName)
		{
			try
			{
				// Same lookup as GetNodeText but typed on XmlElement, which lets
				// ReadContactNumbers pass its loop variable directly.
				if(Node != null && Node[NodeName] != null)
				{
					return Node[NodeName].InnerText;
				}
				
				return string.Empty;
			}
			catch(Exception)
			{}
	
			return string.Empty;
		}

		/// <summary>
		/// XPathQuery is the path to the prescriber element and Alias is the prefix bound in NSM.
		/// Each sub-path is XPathQuery plus "/{Alias}:Child", so "//m:Prescriber" with alias "m"
		/// gives "//m:Prescriber/m:Name". XPathQuery is joined before string.Format, so a brace in
		/// it makes Format throw and the method returns an unfilled Prescriber. ClinicName and
		/// Email instead come from direct unprefixed children of Node.
		/// </summary>
		internal Prescriber ReadPrescriber(XmlNode Node, XmlNamespaceManager NSM, string Alias, string XPathQuery)
        {
            Prescriber oPrescriber = null;
            try
            {
                oPrescriber = new Prescriber();
                if (Node != null)
                {
                    oPrescriber.Name = ReadName(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Name", Alias), NSM));
                    oPrescriber.AgentName = ReadName(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PrescriberAgent", Alias), NSM));
                    oPrescriber.ClinicName = GetNodeText(Node, "ClinicName");
                    oPrescriber.EmailAddress = GetNodeText(Node, "Email");
                    oPrescriber.Address = ReadAddress(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Address", Alias), NSM));
                    oPrescriber.PrescriberIDs = ReadIdentification(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Identification", Alias), NSM));
                    oPrescriber.ContactNumbers = ReadContactNumbers(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PhoneNumbers", Alias), NSM));
                    // Specialty is selected twice, once for each of its two children.
                    oPrescriber.SpecialtyCode = GetNodeText(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Specialty", Alias), NSM), "SpecialtyCode");
                    oPrescriber.SpecialtyQualifier = GetNodeText(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Specialty", Alias), NSM), "Qualifier");

                    // TransactionSupport becomes a numeric service level only in the Version8
                    // layout; otherwise ServiceLevel is left as Prescriber sets it.
                    if (meERxProvider == GalraNo.Contract.Erx.enumEnrollmentType.Version8)
                    {
                        oPrescriber.ServiceLevel = ReadTransactionSupport(Node["TransactionSupport"]);
                    }
                }
            }
            catch (Exception)
            {
            }

            return oPrescriber;
        }




		/// <summary>
		/// Generic function which reads identification node.
		/// </summary>
		/// <param name="Node">Mother node from which to read child node</param>
		/// <returns>Identification which has data populated</returns>
		private IdentificationCollection ReadIdentification(XmlNode Node)
		{
			IdentificationCollection ids = null;
			try
			{
				ids = new IdentificationCollection();
				if(Node != null)
				{
					Identification identification = null;
					enumSureScriptsIDType idType = enumSureScriptsIDType.eSPI;

					// The foreach casts every child to XmlElement, so a comment or text child
					// throws InvalidCastException; the catch absorbs it and ids then holds only
					// the entries read before that child.
					foreach(XmlElement element in Node.ChildNodes)
					{
						identification = new Identification();
						// Reset for each element so that an unrecognised name falls back to eSPI
						// instead of inheriting the previous element's type.
						idType = enumSureScriptsIDType.eSPI;

						// The Id is the element's full text and is taken before the type is
						// decided.
						identification.Id = element.InnerText;
						
						// Matches the element's qualified name exactly and case-sensitively: an
						// NPI element with text 1234 becomes Id "1234" with eNPI, while a prefixed
						// x:NPI falls back to the eSPI default.
						switch(element.Name)
						{
							case "SPI":
								idType = enumSureScriptsIDType.eSPI;
								break;
							case "FileID":
								idType = enumSureScriptsIDType.eFILE_ID;
								break;
							case "StateLicenseNumber":
								idType = enumSureScriptsIDType.eSTATE_LICENSE_NUMBER;
								break;
							case "MedicareNumber":
								idType = enumSureScriptsIDType.eMEDICARE_NUMBER;
								break;
							case "MedicaidNumber":
								idType = enumSureScriptsIDType.eMEDICAID_NUMBER;
								break;
							case "DentistLicenseNumber":
								idType = enumSureScriptsIDType.eDENTIST_LICENSE_NUMBER;
								break;
							case "UPIN":
								idType = enumSureScriptsIDType.eUPIN;
								break;
							case "PPONumber":
								idType = enumSureScriptsIDType.ePPO_NUMBER;
								break;
							case "DEANumber":
								idType = enumSureScriptsIDType.eDEA_NUMBER;
								break;
							case "SocialSecurity":
								idType = enumSureScriptsIDType.eSOCIAL_SECURITY;
								break;
							case "NPI":
								idType = enumSureScriptsIDType.eNPI;
								break;
							case "PriorAuthorization":
								idType = enumSureScriptsIDType.ePRIOR_AUTHORIZATION;
								break;
							case "NCPDPID":
								idType = enumSureScriptsIDType.eNCPDP;
								break;
							case "PayerID":
								idType = enumSureScriptsIDType.ePAYER_ID;
								break;
							case "BINLocationNumber":
								idType = enumSureScriptsIDType.eBIN_LOCATION_NUMBER;
								break;
							case "HIN":
								idType = enumSureScriptsIDType.eHIN;
								break;
							case "SecondaryCoverage":
								idType = enumSureScriptsIDType.eSECONDARY_COVERAGE;
								break;
							case "NAICCode":
								idType = enumSureScriptsIDType.eNAIC_CODE;
								break;
							case "PromotionNumber":
								idType = enumSureScriptsIDType.ePROMOTION_NUMBER;
								break;
							case "PlanNumber":
								idType = enumSureScriptsIDType.ePlanNumber;
								break;
							case "CardHolderID":
								idType = enumSureScriptsIDType.eCardHolderID;
								break;
							case "GroupNumber":
								idType = enumSureScriptsIDType.eGroupNumber;
								break;
							case "MutuallyDefined":
								idType = enumSureScriptsIDType.eMutuallyDefined;
								break;
							case "PersonCode":
								idType = enumSureScriptsIDType.ePersonCode;
								break;
							case "FormularyList":
								idType = enumSureScriptsIDType.eFormularyList;
								break;
							case "CoverageListID":
								idType = enumSureScriptsIDType.eCoverageListID;
								break;
							case "CoPayID":
								idType = enumSureScriptsIDType.eCoPayID;
								break;
							case "PersonalIDNumber":
								idType = enumSureScriptsIDType.ePersonalIDNumber;
								break;
							case "FacilityNumber":
								idType = enumSureScriptsIDType.eFacilityNumber;
								break;
							case "ContractNumber":
								idType = enumSureScriptsIDType.eContractNumber;
								break;
							case "ElectronicDevicePin":
								idType = enumSureScriptsIDType.eElectronicDevicePin;
								break;
							case "HCFA":
								idType = enumSureScriptsIDType.eHCFA;
								break;
							case "UserID":
								idType = enumSureScriptsIDType.eUserID;
								break;
							case "FacilityNetworkNumber":
								idType = enumSureScriptsIDType.eFacilityNetworkNumber;
								break;
							case "TIN":
								idType = enumSureScriptsIDType.eTIN;
								break;
							case "SubmitterNumber":
								idType = enumSureScriptsIDType.eSubmitterNumber;
								break;
							case "ProviderUID":
								idType = enumSureScriptsIDType.eProviderUID;
								break;
						}

						identification.IdType = idType;
						// Every child element yields one entry, in document order, duplicates
						// included.
						ids.Add(identification);
					}
				}
			}
			catch(Exception)
			{}

			return ids;
		}

		/// <summary>
		/// Generic function which obtains Name Node object
		/// </summary>
		/// <param name="Node">Mother node which has the Name node childs where needed</param>
		/// <returns>Name object populated with person Name details</returns>
		private Name ReadName(XmlNode Node)
		{
			Name name = null;
			try
			{
				name = new Name();
				// A null Node, as when the Name, PrescriberAgent or Pharmacist path matched
				// nothing, returns a Name with no parts set.
				if(Node != null)
				{
					name.FirstName = GetNodeText(Node, "FirstName");
					name.LastName = GetNodeText(Node, "LastName");
					name.MiddleName = GetNodeText(Node, "MiddleName");
					// The XML children are Prefix and Suffix but are stored as PrefixName and
					// SuffixName.
					name.PrefixName = GetNodeText(Node, "Prefix");
					name.SuffixName = GetNodeText(Node, "Suffix");
				}
			}
			catch(Exception)
			{}

			return name;
		}

		
		/// <summary>
		/// Generic function which reads address node and returns it for use
		/// </summary>
		/// <param name="Node">Mother node which has the childs with actual address data</param>
		/// <returns>Address object which has address data</returns>
		internal Address ReadAddress(XmlNode Node)
		{
			Address address = null;
			try
			{
				address = new Address();
				if(Node != null)
				{
					address.AddressLine1 = GetNodeText(Node, "AddressLine1");
					address.AddressLine2 = GetNodeText(Node, "AddressLine2");
					address.City = GetNodeText(Node, "City");
					address.State = GetNodeText(Node, "State");
					// The XML child is ZipCode while the property is Zip.
					address.Zip = GetNodeText(Node, "ZipCode");
				}
			
			}
			catch(Exception)
			{}

			return address;
		}

		/// <summary>
		/// Expected Node param is Patient node
		/// </summary>
		internal erxPatient ReadPatient(XmlNode Node, XmlNamespaceManager NSM, string Alias, string XPathQuery)
		{
            // Uses the same pattern as ReadPrescriber: Name, Address, Identification and
            // PhoneNumbers are found by XPath built from XPathQuery, while Gender, DateOfBirth and
            // Email are direct unprefixed children of Node.
            erxPatient oPatient = null;
            try
            {
                oPatient = new erxPatient();
                if (Node != null)
                {
                    oPatient.Name = ReadName(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Name", Alias), NSM));
                    oPatient.Gender = ReadGender(Node, "Gender");
                    // A missing DateOfBirth passes an empty string to Utility.ConvertToDate.
                    oPatient.DateOfBirth = Utility.ConvertToDate(GetNodeText(Node, "DateOfBirth"));
                    oPatient.EMailAddress = GetNodeText(Node, "Email");
                    oPatient.Address = ReadAddress(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Address", Alias), NSM));
                    oPatient.PatientIds = ReadIdentification(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Identification", Alias), NSM));
                    oPatient.ContactNumbers = ReadContactNumbers(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PhoneNumbers", Alias), NSM));
                }
            }
            catch (Exception)
            {
            }

            return oPatient;
		}

		private enumSureScriptsGender ReadGender(XmlNode Node, string Value)
		{
			// eUNKNOWN is returned for a null Node, a missing child, or any text other than M or
			// F.
			enumSureScriptsGender gndr = enumSureScriptsGender.eUNKNOWN;
			try
			{
				if(Node != null)
				{
					// Upper-casing makes the match case-insensitive, so m and f are accepted; the
					// text is not trimmed, so " M" with a leading space gives eUNKNOWN.
					string strGender = GetNodeText(Node, Value).ToUpper();
					if (strGender == "M")
					{
						gndr = enumSureScriptsGender.eMALE;
					}
					else if (strGender == "F")
					{
						gndr = enumSureScriptsGender.eFEMALE;
					}
					else
					{
						gndr = enumSureScriptsGender.eUNKNOWN;
					}
				}
			}
			catch(Exception)
			{}

			return gndr;
		}

		private ContactNumberCollection ReadContactNumbers(XmlNode Node)
		{
			ContactNumberCollection contactNumbers = null;
			try
			{
				contactNumbers = new ContactNumberCollection();
				if(Node != null)
				{
					ContactNumber cNumber = null;
					enumSureScriptsCNType cType = enumSureScriptsCNType.eUNKNOWN;

					// Each child element is one phone entry with its own Number and Qualifier
					// children; as in ReadIdentification, a non-element child ends the loop
					// through the catch.
					foreach(XmlElement element in Node.ChildNodes)
					{
						cNumber = new ContactNumber();
						// Reset for each entry so that an unknown or missing Qualifier gives
						// eUNKNOWN.
						cType = enumSureScriptsCNType.eUNKNOWN;

						cNumber.Number = GetElementText(element, "Number");

						// The two-letter qualifier codes are matched case-sensitively, so
						// Qualifier FX gives eFAX but fx gives eUNKNOWN.
						switch(GetElementText(element, "Qualifier"))
						{
							case "BN":
								cType = enumSureScriptsCNType.ePAGER;
								break;
							case "CP":
								cType = enumSureScriptsCNType.eCELL;
								break;
							case "FX":
								cType = enumSureScriptsCNType.eFAX;
								break;
							case "HP":
								cType = enumSureScriptsCNType.eHOME_PHONE;
								break;
							case "NP":
								cType = enumSureScriptsCNType.eNIGHT_PHONE;
								break;
							case "TE":
								cType = enumSureScriptsCNType.eTELEPHONE;
								break;
							case "WP":
								cType = enumSureScriptsCNType.eWORK_PHONE;
								break;
							case "EM":
								cType = enumSureScriptsCNType.eEMAIL;
								break;
						}

						cNumber.Type = cType;
						contactNumbers.Add(cNumber);
					}
				}
			}
			catch(Exception)
			{}

			return contactNumbers;
		}

		/// <summary>
		/// Only PayerIdentification is found by XPath; every other field is a direct child of Node,
		/// and both dates go through Utility.ConvertToDate.
		/// </summary>
		internal BenefitsCoordination ReadBenefitsCoordination(XmlNode Node, XmlNamespaceManager NSM, string Alias, string XPathQuery)
		{
            BenefitsCoordination oBenefitsCoord = null;
            try
            {
                oBenefitsCoord = new BenefitsCoordination();
                if (Node != null)
                {
                    oBenefitsCoord.Consent = GetNodeText(Node, "Consent");
                    oBenefitsCoord.PayerIDs = ReadIdentification(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PayerIdentification", Alias), NSM));
                    oBenefitsCoord.PayerName = GetNodeText(Node, "PayerName");
                    oBenefitsCoord.CardholderID = GetNodeText(Node, "CardholderID");
                    oBenefitsCoord.CardholderName = GetNodeText(Node, "CardholderName");
                    oBenefitsCoord.GroupID = GetNodeText(Node, "GroupID");
                    oBenefitsCoord.EffectiveDate = Utility.ConvertToDate(GetNodeText(Node, "EffectiveDate"));
                    oBenefitsCoord.ExpirationDate = Utility.ConvertToDate(GetNodeText(Node, "ExpirationDate"));
                    oBenefitsCoord.PBMMemberID = GetNodeText(Node, "PBMMemberID");
                }
            }
            catch (Exception)
            {
            }

			return oBenefitsCoord;
		}

		/// <summary>
		/// Node expected to have nodes, RxReference, MedicationPrescribed, 
		/// MedicationHistory or RefillSource
		/// </summary>
		internal ArrayList ReadMedications(XmlNodeList Nodes, XmlNamespaceManager NSM, string Alias, string XPathQuery)
		{
            // Returns one entry per node in list order, and an empty list for null Nodes. The same
            // XPathQuery is evaluated against each node: a relative path reaches that node's own
            // children, while an absolute path resolves to the same elements for every node.
            ArrayList medications = null;
            try
            {
                medications = new ArrayList();
                if (Nodes != null)
                {
                    Medication med = null;
					foreach(XmlNode node in Nodes)
					{
						med = new Medication();

						// ReadMedication absorbs its own exceptions, so a malformed medication
						// still adds a partly filled entry instead of ending the loop.
						med = ReadMedication(node, NSM, Alias, XPathQuery);
						medications.Add(med);
					}
				}
			}
			catch(Exception)
			{}

			return medications;
		}

		/// <summary>
		/// Fields under DrugCoded, Quantity and Refills are reached by XPath from XPathQuery; the
		/// rest are direct children of Node.
		/// </summary>
		private Medication ReadMedication(XmlNode Node, XmlNamespaceManager NSM, string Alias, string XPathQuery)
		{
			Medication med = null;
			try
			{
				med = new Medication();

				if(Node != null)
				{
					med.DrugDescription = GetNodeText(Node, "DrugDescription");
					med.DrugCoded = ReadDrugCode(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:DrugCoded", Alias), NSM));
					// Quantity is selected three times, once for each child: Qualifier, Value and
					// CodeListQualifier.
					med.QuantityQualifier = GetNodeText(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Quantity", Alias), NSM), "Qualifier");
					med.Quantity = GetNodeText(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Quantity", Alias), NSM), "Value");
					med.CodeListQualifier = GetNodeText(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Quantity", Alias), NSM), "CodeListQualifier");
					med.DaysSupplied = GetNodeText(Node, "DaysSupply");
					med.Directions = GetNodeText(Node, "Directions");
					med.Refills = ReadRefills(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Refills", Alias), NSM));
					med.WrittenDate = Utility.ConvertToDate(GetNodeText(Node, "WrittenDate"));
					med.LastFillDate = Utility.ConvertToDate(GetNodeText(Node, "LastFillDate"));
					med.Note = GetNodeText(Node, "Note");
					// True only when Substitutions is exactly 1; any other code or a missing
					// element gives false.
					med.SubstitutionAllowed = (GetNodeText(Node, "Substitutions") == "1") ? true : false;
                    // The hash input is the whole medication element as markup, so any change to a
                    // child element, its text or an attribute changes what Utility.HashValue
                    // receives.
                    med.HashValue = Utility.HashValue(Node.OuterXml);

				}
			}
			catch(Exception)
			{}

			return med;
		}

		private MedicationRefills ReadRefills(XmlNode Node)
		{
			MedicationRefills refills = null;
			try
			{
				refills = new MedicationRefills();
				if(Node != null)
				{
					refills.Quantity = GetNodeText(Node, "Quantity");
					// Only R maps to eREFILLS; every other value, including a missing Qualifier,
					// gives ePRN.
					refills.RefillType = (GetNodeText(Node, "Qualifier") == "R") ? enumSureScriptRefillType.eREFILLS :
														enumSureScriptRefillType.ePRN;
				}
			}
			catch(Exception)
			{}
			return refills;
		}

		private CodedDrug ReadDrugCode(XmlNode Node)
		{
			CodedDrug drugCode = null;
			try
			{
				// As in ReadSecurity there is no null check, so a missing DrugCoded node yields a
				// CodedDrug whose fields are all empty strings.
				drugCode = new CodedDrug();
				drugCode.DosageForm = GetNodeText(Node, "DosageForm");
				drugCode.DrugDBCode = GetNodeText(Node, "DrugDBCode");
				drugCode.DrugDBCodeQualifier = GetNodeText(Node, "DrugDBCodeQualifier");
				drugCode.Strength = GetNodeText(Node, "Strength");
				drugCode.StrengthUnits = GetNodeText(Node, "StrengthUnits");
				drugCode.ProductCode = GetNodeText(Node, "ProductCode");
				drugCode.ProductCodeQualifier = GetNodeText(Node, "ProductCodeQualifier");
			}
			catch(Exception)
			{}

			return drugCode;
		}

		/// <summary>
		/// Differs from the two-argument overload in four ways: EmailAddress and StoreName are read
		/// from the element that XPathQuery itself selects, the email child is named EmailAddress
		/// rather than Email, Pharmacist is also read, and ServiceLevel is never set. A brace in
		/// XPathQuery makes string.Format throw here too.
		/// </summary>
		internal Pharmacy ReadPharmacy(XmlNode Node, XmlNamespaceManager NSM, string Alias, string XPathQuery)
        {
            Pharmacy oPharmacy = null;
            try
            {
                oPharmacy = new Pharmacy();
                if (Node != null)
                {
                    oPharmacy.Address = ReadAddress(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Address", Alias), NSM));
                    oPharmacy.PharmacyIDs = ReadIdentification(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Identification", Alias), NSM));
                    oPharmacy.ContactNumbers = ReadContactNumbers(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PhoneNumbers", Alias), NSM));
                    oPharmacy.Pharmacist = ReadName(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:Pharmacist", Alias), NSM));
                    oPharmacy.EmailAddress = GetNodeText(Node.SelectSingleNode(XPathQuery, NSM), "EmailAddress");
                    oPharmacy.StoreName = GetNodeText(Node.SelectSingleNode(XPathQuery, NSM), "StoreName");
                    oPharmacy.PharmacistAgent = ReadName(Node.SelectSingleNode(string.Format(XPathQuery + "/{0}:PharmacistAgent", Alias), NSM));
                }
            }
            catch (Exception)
            {
            }
            return oPharmacy;
		}

		/// <summary>
		/// Reads only direct, unprefixed children of Node by name and uses no namespace manager;
		/// ServiceLevel is filled only under Version8.
		/// </summary>
		internal Pharmacy ReadPharmacy(XmlNode Node, string XPathQuery)
        {
            Pharmacy oPharmacy = null;
            try
            {
                oPharmacy = new Pharmacy();
                if (Node != null)
                {
                    oPharmacy.Address = ReadAddress(Node["Address"]);
                    oPharmacy.PharmacyIDs = ReadIdentification(Node["Identification"]);
                    oPharmacy.ContactNumbers = ReadContactNumbers(Node["PhoneNumbers"]);
                    oPharmacy.EmailAddress = GetNodeText(Node, "Email");
                    oPharmacy.StoreName = GetNodeText(Node, "StoreName");
                    oPharmacy.PharmacistAgent = ReadName(Node["PharmacistAgent"]);
                    if (meERxProvider == GalraNo.Contract.Erx.enumEnrollmentType.Version8)
                    {
                        oPharmacy.ServiceLevel = ReadTransactionSupport(Node["TransactionSupport"]);
                    }
                }
            }
            catch (Exception)
            {
            }

			return oPharmacy;
		}

		/// <summary>
		/// Encodes the TransactionSupport codes as bit flags summed into one number and returned as
		/// a decimal string: NP 1, PR 2, PC 4, RF 8, CX 16, MH 32, EL 64. For example, children NP,
		/// RF and MH give 1+8+32 = 41, returned as "41". Unknown codes are ignored and a null node
		/// gives "0". Each child's InnerText is matched exactly and case-sensitively, and unlike
		/// the other readers this method has no try/catch.
		/// </summary>
		public string ReadTransactionSupport(XmlNode Node)
        {
            int ServLevel = 0;
            string output = string.Empty;
            if (Node != null)
            {
                // Each code is added every time it appears, so two NP children give 2, the same as
                // a single PR.
                foreach (XmlNode node in Node)
                {
                    if (node.InnerText == "NP")
                        ServLevel++;
                    if (node.InnerText == "PR")
                        ServLevel = ServLevel + 2;
                    if (node.InnerText == "PC")
                        ServLevel = ServLevel + 4;
                    if (node.InnerText == "RF")
                        ServLevel = ServLevel + 8;
                    if (node.InnerText == "CX")
                        ServLevel = ServLevel + 16;
                    if (node.InnerText == "MH")
                        ServLevel = ServLevel + 32;
                    if (node.InnerText == "EL")
                        ServLevel = ServLevel + 64;
                }
            }
            output = ServLevel.ToString();
            return output;
		}

		/// <summary>
		/// Builds one Pharmacy per node from direct children, including Status and
		/// LastModifiedDate, and reads ServiceLevel whatever the enrollment type. An exception that
		/// the helper readers do not absorb stops the loop and returns the pharmacies added before
		/// it.
		/// </summary>
		internal ArrayList ReadPharmacies(XmlNodeList Nodes)
		{
			ArrayList pharms = null;
			try
			{
				pharms = new ArrayList();
				if(Nodes != null)
				{
					Pharmacy pharmacy = null;
					foreach(XmlNode node in Nodes)
					{
						pharmacy = new Pharmacy();
						pharmacy.Address = ReadAddress(node["Address"]);
						pharmacy.PharmacyIDs = ReadIdentification(node["Identification"]);
						pharmacy.ContactNumbers = ReadContactNumbers(node["PhoneNumbers"]);
						pharmacy.EmailAddress = GetNodeText(node, "Email");
						pharmacy.StoreName = GetNodeText(node, "StoreName");
						pharmacy.PharmacistAgent = ReadName(node["PharmacistAgent"]);
						pharmacy.ServiceLevel = ReadTransactionSupport(node["TransactionSupport"]);
						pharmacy.Status = GetNodeText(node, "Status");
						pharmacy.LastUpdate = Utility.ConvertToDate(GetNodeText(node, "LastModifiedDate"));
						pharms.Add(pharmacy);
					}
				}
			}
			catch(Exception)
			{}

			return pharms;
		}



        #region METHODS (PUBLIC)
        /// <summary>
        /// Gives other code in the assembly the same lookup as GetNodeText, which returns an empty
        /// string when the node or child is missing.
        /// </summary>
        internal string ReadSingleNode(XmlNode Node, string NodeName)
        {
            return this.GetNodeText(Node, NodeName);
        }
        #endregion

        /// <summary>
        /// Reads only direct children of Node. ServiceLevel here is the raw element text, not the
        /// summed number that ReadTransactionSupport produces.
        /// </summary>
        internal DirectoryInformation ReadDirectoryInfo(XmlNode Node, XmlNamespaceManager nsm, string Alias, string MessageLocator)
        {
            DirectoryInformation oDirectoryInfo=null;
            try
	        {                
                oDirectoryInfo = new DirectoryInformation();
                if (Node!=null)
	            {
                    oDirectoryInfo.PortalID = GetNodeText(Node, "PortalID");
                    oDirectoryInfo.AccountID = GetNodeText(Node, "AccountID");
                    oDirectoryInfo.ServiceLevel =GetNodeText(Node, "ServiceLevel");
                    oDirectoryInfo.ActiveStartTime = Utility.ConvertToDate(GetNodeText(Node, "ActiveStartTime"));
                    oDirectoryInfo.ActiveEndTime = Utility.ConvertToDate(GetNodeText(Node, "ActiveEndTime"));
	            }
	        }
	        catch (Exception)
	        {	
	        }
            return oDirectoryInfo;
        }
    }
}
