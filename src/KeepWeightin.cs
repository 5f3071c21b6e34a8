using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;

namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// List of persons.
	/// </summary>
	public class Persons
	{
		// persons collection (list)
		private ArrayList aPersons;
		// selected person index
		private int iSelectedPersonIndex;

		/// <summary>
		/// Persons.xml sits in the folder of the running assembly, next to the configuration file.
		/// </summary>
		string persPath = Path.Combine( Path.GetDirectoryName
			( Assembly.GetExecutingAssembly().Location ), "Persons.xml" );

		/// <summary>
		/// Constructor; reads the file.
		/// </summary>
		/// <param name="config">Configuration file</param>
		public Persons( AppSettings config )
		{
			// The list must exist before parsing, because parseXmlFile only appends to it.
			aPersons = new ArrayList();

			// A missing or malformed file never makes construction throw. Persons read before the
			// failing node stay in the list.
			try// load data from file
			{
				// parseXmlFile adds to the list without clearing it, so a second call would list
				// every person twice.
				parseXmlFile( config );
			}
			catch ( Exception ) {}
		}

		#region Class interface

		/// <summary>
		/// Parses Xml file
		/// </summary>
		/// <param name="config">Configuration file</param>
		public void parseXmlFile( AppSettings config )
		{
			// if xml-file not exist then create template xml-file
			if ( !File.Exists( persPath ) )
			{
				// On first run the file is created with a single "Default" person whose id is
				// "0000" and whose height comes from the configuration. After that the list always
				// starts with at least one person.
				XmlDocument doc = new XmlDocument();
				XmlDeclaration dec = doc.CreateXmlDeclaration( "1.0", "utf-8", null );
				XmlElement elements = doc.CreateElement("persons");
				doc.InsertBefore( dec, doc.DocumentElement );   
				doc.AppendChild( elements );
				XmlElement element = doc.CreateElement("person");
				element.SetAttribute( "name", "Default" );
				element.SetAttribute( "id", "0000" );
				element.SetAttribute( "height", config.Height );
				doc.DocumentElement.AppendChild( element );
				doc.Save( persPath );
			}

			// The file is read back even right after creating it, so the list always reflects what
			// is on disk.
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load( persPath );

			XmlNodeList xmlnodelist = xmldoc.SelectNodes("persons/person");

			Person person;
			foreach ( XmlNode node in xmlnodelist )
			{
				// Each person node needs all three attributes. A missing one throws, and the
				// constructor swallows the exception.
				person = new Person( node.Attributes["name"].Value, node.Attributes["id"].Value,
					node.Attributes["height"].Value );
				aPersons.Add( person );
			}
		}

		/// <summary>
		/// Save the persons to the file.
		/// </summary>
		public void SavePersons()
		{
			XmlDocument xmldoc = new XmlDocument();
			XmlDeclaration xmldec = xmldoc.CreateXmlDeclaration( "1.0", "utf-8", null );
			XmlElement xmlelements = xmldoc.CreateElement("persons");
			xmldoc.InsertBefore( xmldec, xmldoc.DocumentElement );   
			xmldoc.AppendChild( xmlelements );

			// Persons are written in list order. The Person menu and SetSelectedIndex use these
			// same indices, so the order must be kept.
			for ( int i = 0; i < aPersons.Count; i++ )
			{
				XmlElement element = xmldoc.CreateElement("person");
				element.SetAttribute( "name", ((Person)aPersons[i]).Name );
				element.SetAttribute( "id", ((Person)aPersons[i]).Id );
				element.SetAttribute( "height", ((Person)aPersons[i]).Height );
				xmldoc.DocumentElement.AppendChild( element );
			}

			xmldoc.Save( persPath );
		}
		
		/// <summary>
		/// Add person.
		/// </summary>
		/// <param name="person">Person object</param>
		public void AddPerson( Person person )
		{
			// An empty id gets a generated one. A non-empty id is kept as given, even if another
			// person already has it.
			if ( person.Id == "" ) person.Id = generateUniqueRandomId();
			aPersons.Add( person );
		}

		/// <summary>
		/// Delete person.
		/// </summary>
		/// <param name="index">Index of person for deletion</param>
		public void RemovePerson( int index )
		{
			aPersons.RemoveAt( index );
		}

		#endregion

		#region Class properties

		/// <summary>
		/// Number of persons.
		/// </summary>
		public int Count
		{
			get { return aPersons.Count; }
		}

		/// <summary>
		/// Selected person.
		/// </summary>
		public Person SelectedPerson
		{
			get
			{
				// An index at or past the end, for example after RemovePerson, falls back to the
				// first person.
				if ( iSelectedPersonIndex < aPersons.Count )
				{
					return (Person)aPersons[iSelectedPersonIndex];
				}
				else
				{
					return (Person)aPersons[0];
				}
			}
		}

		/// <summary>
		/// Indexer - gain access to the persons-members.
		/// </summary>
		public Person this[int i]
		{
			get { return (Person)aPersons[i]; }
		}
		#endregion
		
		#region Internal functions

		/// <summary>
		/// Generate unique random id.
		/// </summary>
		string generateUniqueRandomId()
		{
			Random r = new Random();
			string id;

			do
			{
				// The id is the first four digits of a random non-negative int, redrawn until no
				// listed person has it.
				id = r.Next().ToString().Substring( 0, 4 );
			}
			while ( findPersonById( id ) != -1 );

			return id;
		}

		/// <summary>
		/// Find person by id.
		/// </summary>
		int findPersonById( string id )
		{
			for ( int i = 0; i < aPersons.Count; i++ )
			{
				if ( ((Person)aPersons[i]).Id == id ) return i;
			}

			return -1;
		}
		#endregion
		
		#region Class interface

		/// <summary>
		/// Select the person.
		/// </summary>
		/// <param name="index">Index of person</param>
		public void SetSelectedIndex( int index )
		{
			iSelectedPersonIndex = index;
		}

		#endregion

	}

	/// <summary>
	/// Configuration.
	/// </summary>
	public class AppSettings
	{
		// units used: 0 - kgs,cm
		private string strMeasurements;
		// last check
		private string strLastCheck;
		// autocheck period: number of days (weeks?)
		private string strAutoCheck;
		// Height: in cm/inch
		private string strHeight;

		private bool boSaveRequired;
		private DateTime dtCreatedOn;
		private DateTime dtModifiedOn;
		private string strConfigFileName = Assembly.GetExecutingAssembly().GetName().Name + ".config";
		string strConfigFolder = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );

		/// <summary>
		/// Constructor: creates default configuration (if file not found)
		/// or reads the file.
		/// </summary>
		public AppSettings()
		{
			// Field initializers run before this body, so the folder is already known when the
			// file name is made absolute.
			strConfigFileName = Path.Combine( strConfigFolder, strConfigFileName );

			// If the file is missing or an element is absent, the fields not yet read stay null.
			try
			{
				parseXmlFile();
			}
			catch ( Exception ) {}
		}

		#region Class interface

		/// <summary>
		/// Save the configuration to the file.
		/// </summary>
		public void Save()
		{
			XmlTextWriter w = new XmlTextWriter( strConfigFileName, null );
			w.Formatting = Formatting.Indented;
			w.WriteStartDocument();
			w.WriteStartElement("configuration");
			// units
			w.WriteStartElement("measurements");
			w.WriteString( strMeasurements );
			w.WriteEndElement();
			// height
			w.WriteStartElement("heigth");
			w.WriteString( strHeight );
			w.WriteEndElement();
			// autocheck period
			w.WriteStartElement("autocheck");
			w.WriteString( strAutoCheck );
			w.WriteEndElement();
			// last check
			w.WriteStartElement("lastcheck");
			w.WriteString( strLastCheck );
			w.WriteEndElement();

			w.WriteEndElement();
			w.WriteEndDocument();
			w.Flush();
			w.Close();
			boSaveRequired = false;
		}
		/// <summary>
		/// Parses configuration file
		/// </summary>
		public void parseXmlFile()
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load( strConfigFileName );

			// Item(0) is null when an element is missing, so reading InnerXml then throws. The
			// fields are read in order, so earlier ones are already set.
			strMeasurements = xmldoc.GetElementsByTagName("measurements").Item( 0 ).InnerXml;
			strHeight = xmldoc.GetElementsByTagName("heigth").Item( 0 ).InnerXml;
			strAutoCheck = xmldoc.GetElementsByTagName("autocheck").Item( 0 ).InnerXml;
			strLastCheck = xmldoc.GetElementsByTagName("lastcheck").Item( 0 ).InnerXml;
		}


		#endregion

		#region Class properties

		/// <summary>
		/// Measurements, 0-kg,cm
		/// </summary>
		public string UnitSystem
		{
			get { return strMeasurements; }
			set
			{
				strMeasurements = value;
				boSaveRequired = true;
			}
		}

		/// <summary>
		/// Height, in cm/inch
		/// </summary>
		public string Height
		{
			get { return strHeight; }
			set
			{
				strHeight = value;
				boSaveRequired = true;
			}
		}

		/// <summary>
		/// Autocheck perios, in days
		/// </summary>
		public string AutoCheck
		{
			get { return strAutoCheck; }
			set
			{
				strAutoCheck = value;
				boSaveRequired = true;
			}
		}

		/// <summary>
		/// When last check took place
		/// </summary>
		public string LastCheck
		{
			get
			{
				return strLastCheck;
			}
			set
			{
				strLastCheck = value;
				boSaveRequired = true;
			}
		}

		public string WeightUnit
		{
			get
			{
				// "0" means metric and "1" means imperial. Any other value shows "???" instead of
				// a unit.
				if ( UnitSystem == "0" ) return "kg";
				if ( UnitSystem == "1" ) return "lbs";
				return "???";
			}
		}

		public string HeightUnit
		{
			get
			{
				if ( UnitSystem == "0" ) return "cm";
				if ( UnitSystem == "1" ) return "in";
				return "???";
			}
		}

		public DateTime CreatedOn
		{
			get { return dtCreatedOn; }
			set { dtCreatedOn = value; }
		}

		public DateTime ModifiedOn
		{
			get { return dtModifiedOn; }
			set { dtModifiedOn = value; }
		}
		#endregion
	}

	/// <summary>
	/// Person class, each person will have a different weigth/height profile.
	/// </summary>
	public class Person
	{
		string strName;
		string strId;
		string strHeight;
		bool boSaveRequired;

		DateTime dtCreatedOn;
		DateTime dtModifiedOn;

		public Person() {}
		public Person( string inName, string inId, string inHeight )
		{
			strName = inName;
			strId = inId;
			strHeight = inHeight;
		}

		#region Class properties
		/// <summary>
		/// The name of persona
		/// </summary>		
		public string Name
		{
			get { return strName; }
			set { strName = value; }
		}
		/// <summary>
		/// The Id of person
		/// </summary>
		public string Id
		{
			get { return strId; }
			set { strId = value; }
		}
		/// <summary>
		/// Height of person
		/// </summary>
		public string Height
		{
			get { return strHeight; }
			set { strHeight = value; }
		}

		public DateTime CreatedOn
		{
			get { return dtCreatedOn; }
			set { dtCreatedOn = value; }
		}

		public DateTime ModifiedOn
		{
			get { return dtModifiedOn; }
			set { dtModifiedOn = value; }
		}
		#endregion
	}
}
