using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;


namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// This is the main class. Most of its methods perform logic operations and/or file
	/// tasks. Deliberately we avoided to use an existing third-party database, this way we
	/// keep the app data as raw as possible and easier to recover from a crash.  
	/// </summary>
	internal class WeightLog
	{
		private Persons persons;
		private AppSettings configuration;
		private string[] paths;
		private string[] product;
		private bool boolRegistered;
		
		public WeightLog (Persons inPersons, AppSettings inConfiguration, string[] inFiles, string[] inProduct, bool inBoolRegistered)
		{
			persons = inPersons;
			configuration = inConfiguration;
			paths = inFiles;
			product = inProduct;
			boolRegistered = inBoolRegistered;	
		}
		
		public void CheckForUpdate()
		{
			// The update check runs only when AutoCheck is "1".
			if (this.configuration.AutoCheck!="1") {return;}
			try{
				// We'll make our http request to our web site.
				// The param are product (name) and verson.
				Uri uri = new Uri("http://update.mobileapps.example/");
				HttpWebRequest myConnection = WebRequest.Create(uri) as HttpWebRequest;
				myConnection.Method = "POST";
				myConnection.ContentType = "application/x-www-form-urlencoded";
				// programing url encoded style
				StringBuilder sb = new StringBuilder();
				// product[0] is the name and product[1] is the version. Both are form-encoded.
				sb.Append("product="+WebUtility.UrlEncode(this.product[0]));
				sb.Append("&version="+WebUtility.UrlEncode(this.product[1]));
				byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
				myConnection.ContentLength = data.Length;
				using (Stream stOut = myConnection.GetRequestStream())
				{
					stOut.Write(data, 0, data.Length);
				}
			
				// Get the response from the server.
				{
					string reply = "";
					using (HttpWebResponse hwResponse = myConnection.GetResponse() as HttpWebResponse)
					{
						StreamReader srReader = new StreamReader(hwResponse.GetResponseStream());
						reply += srReader.ReadToEnd();
					}
					XmlDocument response = new XmlDocument();
					// With no resolver, external entities in the server reply are not fetched.
					response.XmlResolver = null;
					response.LoadXml(reply);
					XmlNode node = response.SelectSingleNode("pritatra/response");
					if (node.InnerText=="yes") {
						// We must alert user about a new update is ready.
						DialogResult result= MessageBox.Show(
							String.Format("There is a new version of {0} available. Do you want to visit its homepage?",this.product[0]),
							"New Version",
						    MessageBoxButtons.YesNo,
						    MessageBoxIcon.Asterisk,
						    MessageBoxDefaultButton.Button1
						);

						// Depending on the selected option. Give user the choice to
						// open up a browser window to the product's page.
						if (result == DialogResult.Yes) { 
							Process p=Process.Start(new ProcessStartInfo("http://www.mobileapps.example/products/keep-weightin",null));
							// The shell may hand the address to a running browser and return no process.
							if (p!=null) {p.Dispose();}
						}
					}		
				}
			}catch(Exception){}
		}
		
		private string getMonthName(string month)
		{
			string result="";
			switch (month){
				case "01":
					result="Jan";
					break;
				case "02":
					result="Feb";
					break;
				case "03":
					result="Mar";
					break;
				case "04":
					result="Apr";
					break;
				case "05":
					result="May";
					break;
				case "06":
					result="Jun";
					break;
				case "07":
					result="Jul";
					break;
				case "08":
					result="Aug";
					break;
				case "09":
					result="Sep";
					break;
				case "10":
					result="Oct";
					break;
				case "11":
					result="Nov";
					break;
				case "12":
					result="Dec";
					break;
			} 
			// A month outside "01" to "12" gives an empty name.
			return result;
		}
		
		// Returns the list of files under the Data directory.

		public ArrayList GetWeightFiles()
		{
			ArrayList dates = new ArrayList();
			String[] files;

			String dataPath = Path.Combine(this.paths[0], this.paths[2]);
			// This returns null, not an empty list, when the data folder is missing.
			if (!Directory.Exists(dataPath)){return null;}
			// The six wildcards match yyyyMM names, so the sort puts the months in order. paths[1]
			// is both the file extension and the XML root element name.
			files = Directory.GetFiles(dataPath,"??????."+this.paths[1]);
			Array.Sort(files);
			for(int i=0; i<files.Length; i++)
			{
				XmlDocument file = new XmlDocument();
				file.Load(files[i]);
				XmlNodeList list;
				if (this.boolRegistered) {
					// Unregistered copies store every entry under the person key "0000".
					list = file.SelectNodes(this.paths[1]+"/it[@ps='"+persons.SelectedPerson.Id+"']");
				}else{
					list = file.SelectNodes(this.paths[1]+"/it[@ps='0000']");
				}
				// Months with no entries for this person are left out. The range shows the first
				// and last entries in document order.
				if (list.Count>0) {
					string fileName = Path.GetFileName(files[i]);
					string[] fileItem =
					{
						getMonthName(fileName.Substring(4,2))+" "+fileName.Substring(0,4),
						list.Item(0).Attributes["wg"].Value.Replace(
							"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator
						)+" - "
						+list.Item(list.Count-1).Attributes["wg"].Value.Replace(
							"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator
						)+" "
						+this.configuration.WeightUnit,
						files[i]
					};
					dates.Add(fileItem);
				}
			}
			
			return dates;
		}
		
		// Returns the weights (the registers that a file contains).
		// It accepts the file name (including path)
		public ArrayList ParseWeighIns(string path)
		{
			
			ArrayList weights = new ArrayList();
			
			// Retrieves all nodes. We need to filter them.
			XmlDocument file = new XmlDocument();
			file.Load(path);
			XmlNodeList list;
			string comment="";
			string BMI="";
			string strBMI="";
			int height=0;
			double dBMI=0;

			if (this.boolRegistered) {
				list = file.SelectNodes(this.paths[1]+"/it[@ps='"+persons.SelectedPerson.Id+"']");
				if (this.persons.SelectedPerson.Height!=""){
					height = Convert.ToInt32(this.persons.SelectedPerson.Height);
				}
			}else{
				list = file.SelectNodes(this.paths[1]+"/it[@ps='0000']");
				if (this.configuration.Height!=""){
					height = Convert.ToInt32(this.configuration.Height);
				}
			}
			
			foreach(XmlNode record in list)
			{
				// The month attribute holds yyyyMM, dt holds the day and tm holds HHmm. They are
				// joined as "yyyy-MM-dd HH:mm" for DateTime.Parse.
				string datetimeProper = file[this.paths[1]].Attributes["month"].Value.Substring(0,4)+"-"+
				                        file[this.paths[1]].Attributes["month"].Value.Substring(4,2)+"-"+
				                        record.Attributes["dt"].Value+" "+
				                        record.Attributes["tm"].Value.Substring(0,2)+":"+
				                        record.Attributes["tm"].Value.Substring(2,2);
				DateTime dateTime=DateTime.Parse(datetimeProper);
				// A "*" after the time marks an entry that has a comment.
				if (record.Attributes["cm"].Value=="")
					{comment="";
					}
				else{comment="*";
					}
				if (height>0){
					// BMI is weight times 10000 over height squared, with height in centimetres.
					// Example: 70 at 175 gives 700000/30625 = 22.857, which rounds to 22.9. When
					// UnitSystem is "1" (lbs, inches) the factor is 703 instead of 10000: 150 at
					// 65 gives 105450/4225 = 24.96, which rounds to 25.
					dBMI=System.Convert.ToDouble(record.Attributes["wg"].Value, CultureInfo.InvariantCulture)*100*100/(height*height);
					if (this.configuration.UnitSystem=="1"){dBMI=dBMI*703/10000;}
					dBMI=System.Math.Round(dBMI,1);
					BMI=dBMI.ToString(CultureInfo.InvariantCulture).Replace(".",CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
					strBMI=", "+BMI;
				}
				// Later code reads this array by position. Index 4 is the comment, 5 is the raw
				// node XML that RemoveEntry matches, 6 is the parseable date-time that the export
				// reads, 7 is the weight and 9 is the BMI. Keep the order.
				string[] item =
				{
					dateTime.ToShortDateString()+", "+dateTime.ToShortTimeString()+comment,
					record.Attributes["wg"].Value.Replace(
						"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) 
						+ " "
						+ this.configuration.WeightUnit
						+strBMI,
					dateTime.ToLongDateString(),
					dateTime.ToShortTimeString(),
					record.Attributes["cm"].Value,
					record.OuterXml,
					datetimeProper,
					record.Attributes["wg"].Value.Replace(
						"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),
					record.Attributes["ps"].Value,
					BMI
				};
				weights.Add(item);
			}
			return weights;
		}
		
		// We export user's weight reports to a CSV file.
		public string ExportToCsv(string path)
		{
			TextWriter csvFile=null;
			try{
				string data;
				// Where do we store the Reports, we'll call it Outbox folder.
				string outboxPath=Path.Combine(this.paths[0],this.paths[3]);
				data="";

				// First, we check that the directory exists.
				if (!Directory.Exists(outboxPath))
				{
					//Second, we create the Report folder.
					Directory.CreateDirectory(outboxPath);
				}

				string fileName=Path.Combine(outboxPath,Path.GetFileNameWithoutExtension(path));
				if (this.boolRegistered) {
					fileName=fileName+"_"+persons.SelectedPerson.Name;
				}
				fileName=fileName+".csv";
				// StreamWriter replaces any earlier export of the same month and person.
				csvFile= new StreamWriter(fileName);

				//We receive all weight registers from the selected file.
				ArrayList weights = this.ParseWeighIns(path);
				string header = "Date"
				                +";Time;Weight ("+this.configuration.WeightUnit+")";
				// Height is fixed for the whole call, so either every entry has a BMI or none
				// does. The first entry decides the column. An empty month makes weights[0] throw,
				// and the catch then returns null.
				if ((((string[])weights[0])[9]) != "")
				{header = header+ ";BMI";
				}
				header = header+ ";Comment";
				csvFile.WriteLine(header);
				DateTime date=new DateTime();
				foreach(string[] item in weights)
				{
					data="";
					date=DateTime.Parse(item[6]);
					data=data+"\""+date.ToShortDateString()+"\"";
					data=data+";\""+date.ToShortTimeString()+"\"";
					data=data+";\""+item[7].Replace(
						"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)+"\"";
					if (item[9] != "")
					{data=data+";\""+item[9].Replace(
						"."	,CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)+"\"";
					}
					// Embedded quotes are doubled so the comment stays one quoted field, and
					// fields are separated by semicolons.
					data=data+";\""+item[4].Replace("\"","\"\"")+"\"";
					csvFile.WriteLine(data);
				}
				csvFile.Close();
				return fileName;
					
			}catch{
				// A writer left open by a failed step is closed, so the file is released.
				if (csvFile!=null) {csvFile.Close();}
				return null;
			}
		}

		public void RemoveEntry(String path, String item)
		{
			XmlDocument file = new XmlDocument();
			file.Load(path);
			XmlNodeList itemList = file.SelectNodes(this.paths[1]+"/it");
			foreach (XmlNode i in itemList){
				// An entry is found by exact OuterXml text, so the string must come unchanged from
				// ParseWeighIns. Only the first match is removed. With no match the file is saved
				// unchanged.
				if (i.OuterXml == item)
				{
					i.ParentNode.RemoveChild(i);
					break;
				}
			}
			file.Save(path);
		}
	}
}
