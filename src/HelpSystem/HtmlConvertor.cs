/*
 * Converts the XML help document Document.xml, read from the folder in FileDocumentPath, into one
 * HTML page for each Topic element. HtmlConvertorFunction walks the topics and picks a heading tag
 * for each one. It then appends paragraphs, images and lists to the shared htmlStr buffer through
 * listNodes, TextNode, ImageNode and ListHtml, which call into one another recursively. hWriter
 * wraps the buffer in a page, links the optional stylesheet and writes it as the topic's Level
 * plus ".html". FileDocumentPath must be set before converting, and htmlStr and listOpen are reset
 * for each topic.
 */
namespace HelpSystem
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Net;
	using System.Xml;
	using Word = Microsoft.Office.Interop.Word;


	public sealed class HtmlConvertor
	{
		string fileName;
		string TopicName;
		string CssFileName;
		/// <summary>
		/// Holds the HTML body of the topic being converted: every node writer appends to it, and
		/// it is cleared after the page is written.
		/// </summary>
		string htmlStr;
		/// <summary>
		/// Tells whether a "&lt;ul&gt;" is already open for the current run of List siblings, so
		/// ListHtml opens only one per run.
		/// </summary>
		bool listOpen;
		string PathFiles;

		public string FileDocumentPath
		{
			get
			{
				return PathFiles;
			}
			set
			{
				PathFiles=value;
			}
		}
		public string CssFile
		{
			get
			{
				return CssFileName;
			}
			set
			{
				CssFileName=value;
			}
		}

		/// <summary>
		/// Wraps val in a full page titled with the encoded Name and writes it to
		/// FileDocumentPath\level.html.
		/// </summary>
		private void hWriter( string Name,string level, string val)
		{
			string docStart="<html> <head> <title>"+WebUtility.HtmlEncode(Name)+"</title>";
			string Cssref="";

			if(CssFileName!=null)
			{
				// CssFile is stored without its extension, so "help" links "help.css".
				string newCssFilePath=CssFileName+".css";
				Cssref="<link href=\""+newCssFilePath+"\" rel=\"stylesheet\" type=\"text/css\">";
			}
			string charSetSpecification="<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\">";

			docStart=docStart+" "+Cssref;
			docStart=docStart+" </title>"+charSetSpecification+" </head>";

			docStart=docStart+"  <body> "+val;

			docStart+="  </body></html>";
			string pagePath=FileDocumentPath+"\\"+level+".html";
			// A level such as "..\x" resolves outside the folder and throws here, before any file
			// is created.
			string baseFull=Path.GetFullPath(FileDocumentPath+"\\");
			string targetFull=Path.GetFullPath(pagePath);
			if(!targetFull.StartsWith(baseFull,StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException("Topic level \""+level+"\" does not name a file inside the document folder.");
			}
			// CreateNew throws if the page exists, so rerunning into the same folder, or two
			// topics sharing a Level, fails at that page.
			FileStream pageFile = new FileStream(pagePath,FileMode.CreateNew);
			StreamWriter st = new StreamWriter(pageFile);

			st.Write(docStart);
			st.Close();
			pageFile.Close();
		}

		/// <summary>
		/// Format is a comma-separated list matched exactly, with no trimming, so " Italic" is
		/// ignored; each Bold, Italic or UnderLine entry opens its tag in order.
		/// </summary>
		private string STag(string format)
		{
			string TagOpen="";
			string[] arrayString=format.Split(',');
			for(int i=0;i<arrayString.Length;i++)
			{
				if(arrayString[i]=="Bold")
				{
					TagOpen+="<b>";
				}
				if(arrayString[i]=="Italic")
				{
					TagOpen+="<i>";
				}
				if(arrayString[i]=="UnderLine")
				{
					TagOpen+="<u>";
				}
			}
			return TagOpen;
		}

		private string ETag(string format)
		{
			string TagClose="";
			string[] arrayString=format.Split(',');
			// Walks the list backwards so the tags nest: "Bold,Italic" opens "<b><i>" and closes
			// "</i></b>".
			for(int i=arrayString.Length-1;i>-1;i--)
			{
				if(arrayString[i]=="Bold")		  
				{
					TagClose+="</b>";
				}
				if(arrayString[i]=="Italic")		  
				{
					TagClose+="</i>";
				}
				if(arrayString[i]=="UnderLine")		  
				{
					TagClose+="</u>";
				}
			}
			return TagClose;

		}
		private void TextNode(XmlNode tNode)
		{
			// Every Text node needs a Format attribute; an empty value writes plain text.
			string format=tNode.Attributes["Format"].Value;
			if(format!="")
			{
				htmlStr+=STag(format);
				htmlStr=htmlStr+" "+WebUtility.HtmlEncode(tNode.InnerText);
				htmlStr=htmlStr+ETag(format);
			}
			else
			{
				htmlStr=htmlStr+" "+WebUtility.HtmlEncode(tNode.InnerText);
			}
		}

		/// <summary>
		/// fNode is the current List item and secondNode its next sibling, or fNode itself when it
		/// is last; nesting follows the ListLevel attributes.
		/// </summary>
		private void ListHtml(XmlNode fNode,XmlNode secondNode,bool isLast)
		{
			XmlNodeList childNodeList;
			if(listOpen==false)
			{
				htmlStr+="<ul>";
				listOpen=true;
			}
			// A list item followed by a non-list sibling, or the last child, closes the open list
			// and every list nested under it, one per level, and clears listOpen so the next list
			// starts a new "<ul>".
			if(secondNode.Name !="List" || isLast==true)
			{
				htmlStr+=" <li>";
				if(fNode.HasChildNodes==true)
				{
					childNodeList=fNode.ChildNodes;
					listNodes(childNodeList);
				}
				htmlStr+=" </li>";
				// Closes one list per level, so an item at ListLevel 2 writes two "</ul>".
				for(int open=Convert.ToInt16(fNode.Attributes["ListLevel"].Value);open>0;open--)
				{
					htmlStr+="</ul>";
				}
				listOpen=false;
			}
			else
			{
				string levelText=fNode.Attributes["ListLevel"].Value;
				string nextLevelText=secondNode.Attributes["ListLevel"].Value;

				int level=Convert.ToInt16(levelText);
				int slevel=Convert.ToInt16(nextLevelText);

				htmlStr+=" <li>";
				if(fNode.HasChildNodes==true)
				{
					childNodeList=fNode.ChildNodes;
					listNodes(childNodeList);
				}

				htmlStr+=" </li>";

				// Level 1 followed by 2 opens one nested list, and level 3 followed by 1 closes
				// two.
				if(level<slevel)
				{
					htmlStr+="<ul>";
				}
				else if(level>slevel)
				{
					while(level>slevel)
					{
						htmlStr+="</ul>";
						level--;
					}
				}
				if(secondNode.Name !="List" || isLast==true)
				{
					htmlStr+="</ul>";
					listOpen=false;
				}
			}
		}

		/// <summary>
		/// Dispatches children by element name, so Text and Image write output and List items go
		/// through ListHtml.
		/// </summary>
		private void listNodes(XmlNodeList nList)
		{
			for(int i=0;i<nList.Count;i++)
			{
				if(nList[i].Name=="Text")
				{
					TextNode(nList[i]);
				}
				if(nList[i].Name=="Image")
				{
					ImageNode(nList[i]);
				}
				if(nList[i].Name=="List")
				{
					// The last item passes itself as its successor, with isLast set so its lists
					// are closed.
					if(i+1>=nList.Count)
					{
						ListHtml(nList[i],nList[i],true);
							
					}
					else
					{
						ListHtml(nList[i],nList[i+1],false);
					}
				}
				// ListHtml has already written a list's children.
				if(nList[i].Name!="List" && nList[i].HasChildNodes==true)
				{
					listNodes(nList[i].ChildNodes);
				}
			}
		}

		private void ImageNode(XmlNode iNode)
		{
			string src=iNode.Attributes["src"].Value;
			// The image file name is built from src and read beside the page: src "3" gives Image3.jpeg.
			htmlStr=htmlStr+"  <img src=\""+WebUtility.HtmlEncode("Image"+src+".jpeg")+"\" />";
			htmlStr+="<br>";
		}

		public void HtmlConvertorFunction()
		{
			string fPath=FileDocumentPath+"\\Document.xml";
			XmlDocument myDoc = new XmlDocument();
			myDoc.Load(fPath);
			// Topic elements are found at any depth and converted in document order.
			XmlNodeList tNodeList = myDoc.GetElementsByTagName("Topic");
			for( int ww=0;ww<tNodeList.Count;ww++)
			{
				listOpen=false;
				fileName=tNodeList[ww].Attributes["Level"].Value;
				TopicName=tNodeList[ww].Attributes["Name"].Value;
				string[] levelArray=fileName.Split('.');
				string a,b;
				// Level "1" gives h1, "1.2" gives h2, and "1.2.3" or deeper gives h3.
				if(levelArray.Length==1)
				{
					a = "<h1>";
					b = "</h1>";
				}
				else if(levelArray.Length==2)
				{
					a="<h2>";
					b="</h2>";
				}
				else
				{
					a="<h3>";
					b="</h3>";
				}
				// Assigning here starts each page's buffer with the heading.
				htmlStr=a+" "+WebUtility.HtmlEncode(TopicName)+" "+b;
				if(tNodeList[ww].HasChildNodes==true)
				{
					XmlNodeList childNodeList=tNodeList[ww].ChildNodes;
					for(int z=0;z<childNodeList.Count;z++)
					{
						// Only Paragraph, Image and List children are handled at topic level, and
						// other names are skipped.
						if(childNodeList[z].Name=="Paragraph")
						{
							htmlStr+="<p>";
							if(childNodeList[z].HasChildNodes==true)
							{
								listNodes(childNodeList[z].ChildNodes);
							}
							htmlStr+="</p>";
						}
						if(childNodeList[z].Name=="Image")
						{
							ImageNode(childNodeList[z]);
						}
						if(childNodeList[z].Name=="List")
						{
							// True only for the last child, which has no successor to compare
							// levels with.
							if(z+1>childNodeList.Count-1)
							{
								ListHtml(childNodeList[z],childNodeList[z],true);
							
							}
							else
							{
								ListHtml(childNodeList[z],childNodeList[z+1],false);
							}
						}
					}
				}
				hWriter(TopicName,fileName,htmlStr);
				// Clears the buffer so the next topic starts empty.
				htmlStr="";
			}
		}
	}
}
