/*
 * Loads one XML file into memory and reads and edits it, either by XPath or by depth-first walks
 * of the tree. The reads either select a node by path or search for an element whose content
 * matches a value, then return that element's siblings as name/value rows. The writes change
 * InnerText or append elements, then save the whole document back to the path it was loaded from.
 * The recursive searches pass their results through instance fields rather than return values, so
 * each search's public wrapper resets its field first and reads it afterwards. Several methods
 * upper-case their paths, so element names in the file are expected to be upper case.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.Xml;
using System.Collections;

namespace welrevan.Data
{
    /// <summary>
    /// 读取XML文件的显示菜单内容,以及传递form提交的数据参数存储到XML文件
    /// </summary>
    public class XmlData
    {
        /// <summary>
        /// In-memory copy of the file; every edit changes this copy first and only reaches disk
        /// through Save(path).
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Physical file path that both constructors load from and that every save writes back to.
        /// </summary>
        private string path;
        /// <summary>
        /// Result slot filled by the recursive getValue overloads; it is null when no element
        /// matched.
        /// </summary>
        string [,] array=null;  
        /// <summary>
        /// Accumulator for doRanSack, cleared by ranSack before each walk.
        /// </summary>
        private ArrayList arrList = new ArrayList();
        private string[] strArr = null;

        /// <summary>
        /// Resolves the file from the "XmlConnstr" connection string through Server.MapPath, so it
        /// needs a current HTTP request context.
        /// </summary>
        public XmlData()
        {
            //构造函数
            path = HttpContext.Current.Server.MapPath(System.Configuration.ConfigurationManager.ConnectionStrings["XmlConnstr"].ToString());
            xmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);
        }

        /// <summary>
        /// Takes an already-resolved physical path and uses it for both loading and saving.
        /// </summary>
        public XmlData(string abPath)
        {
            path = abPath;
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(abPath);        
        
        }

        /// <summary>
        /// 返回相应的Xml节点内容
        /// 参数：类似这样的“WEBCONFIG/MENU”
        /// 返回：相应字符值
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns></returns>
        public string getSingleItem(string xmlStr)
        {
            // XPath is case-sensitive, so "webconfig/menu" becomes "WEBCONFIG/MENU" and only
            // matches upper-case element names.
            xmlStr = xmlStr.ToUpper();
            if (xmlDoc.SelectSingleNode(xmlStr) != null)
            {
                // LastChild.Value is non-null only for text-like nodes, so an element whose last
                // child is another element gets the fixed error text instead of a value.
                if (xmlDoc.SelectSingleNode(xmlStr).LastChild != null && xmlDoc.SelectSingleNode(xmlStr).LastChild.Value != null)
                    return xmlDoc.SelectSingleNode(xmlStr).LastChild.Value.Trim().ToLower();
                else
                    return "读取最后节点出错";
            }
            else
                return "查询的节点不存在";
        }

        /// <summary>
        /// 返回与节点xmlStr匹配的节点集合
        /// </summary>
        /// <param name="xmlStr">类型"classCollection/article"</param>
        /// <returns></returns>
        public XmlNodeList getNodeList(string xmlStr)
        {
            // The path is upper-cased here too, so element names must be upper case to match.
            xmlStr = xmlStr.ToUpper();
            if (xmlDoc.SelectNodes(xmlStr) != null)
            {
                return xmlDoc.SelectNodes(xmlStr);
            }
            return null;
        }

        /// <summary>
        /// 主要用作读取正文内容
        /// </summary>
        /// <param name="node"></param>
        /// <param name="value"></param>
        private void getValue(XmlNode node, string value)
        {
            if (node != null)
            {
                // This compares the whole inner markup, so <ID>5</ID> matches "5", but an element
                // holding child elements matches only if its full markup equals the value.
                if (node.InnerXml.Trim() == value.Trim())
                {
                    XmlNodeList nodels = node.ParentNode.ChildNodes;
                    // One row per sibling, including the matched node, in document order.
                    array = new string[nodels.Count, 2];
                    for (int i = 0; i < nodels.Count; i++)
                    {
                        array[i, 0] = nodels[i].Name.Trim();
                        array[i, 1] = nodels[i].InnerXml.Trim();
                    }
                }
                else
                {
                    // A matched node is not searched further, but its later siblings are, so a
                    // later match elsewhere overwrites array and the last match wins.
                    if (node.HasChildNodes)
                    {
                        node = node.FirstChild;
                        while (node != null)
                        {
                            getValue(node, value);
                            node = node.NextSibling;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: with
        /// &lt;ARTICLE&gt;&lt;ID&gt;5&lt;/ID&gt;&lt;TITLE&gt;x&lt;/TITLE&gt;&lt;/ARTICLE&gt;,
        /// getValue("5") returns {{"ID","5"},{"TITLE","x"}}, and it returns null when nothing
        /// matches.
        /// </summary>
        public string[,] getValue(string value)
        {
            array = null;
            getValue(xmlDoc.DocumentElement, value);
            return array;
        }

        /// <summary>
        /// 获取链接名称
        /// </summary>
        /// <param name="node"></param>
        /// <param name="value"></param>
        private void getValue(XmlNode node, string value, bool blDesc)
        {
            if (node != null)
            {
                if (node.InnerXml.Trim() == value.Trim())
                {
                    XmlNodeList nodels = node.ParentNode.ChildNodes;
                    // One extra row is reserved after the siblings for the parent's DESC
                    // attribute.
                    array = new string[nodels.Count + 1, 2];
                    for (int i = 0; i < nodels.Count; i++)
                    {
                        array[i, 0] = nodels[i].Name.Trim();
                        array[i, 1] = nodels[i].InnerXml.Trim();
                    }
                    array[nodels.Count, 0] = "shorttitle";
                    // Example: a parent with DESC="News" and two children gives three rows, the
                    // last being {"shorttitle","News"}, or an empty string when DESC is absent.
                    array[nodels.Count, 1] = node.ParentNode.Attributes["DESC"] != null ? node.ParentNode.Attributes["DESC"].Value.Trim() : "";
                }
                else
                {
                    if (node.HasChildNodes)
                    {
                        node = node.FirstChild;
                        while (node != null)
                        {
                            getValue(node, value, blDesc);
                            node = node.NextSibling;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// The bool only picks the overload that appends the "shorttitle" row.
        /// </summary>
        public string[,] getValue(string value, bool blDesc)
        {
            array = null;
            getValue(xmlDoc.DocumentElement, value, blDesc);
            return array;
        }

        public string[,] getValue(string strXmlNode, string value, string IsDefinedMenuStr)
        {
            // The value is upper-cased, but the node's InnerXml is compared without changing case,
            // so only upper-case element contents can match.
            value = value.Trim().ToUpper();
            IsDefinedMenuStr = IsDefinedMenuStr.Trim().ToUpper();

            strXmlNode = strXmlNode.Trim().ToUpper();
            // An empty strXmlNode makes Substring throw. The leading "/" makes the path absolute
            // from the document root even though it is selected from DocumentElement, so it must
            // begin with the root element's name.
            if (strXmlNode.Substring(0, 1) != "/")
                strXmlNode = "/" + strXmlNode;
            array = null;
            // If the path selects nothing, the walk receives null and the method returns null.
            getValue(xmlDoc.DocumentElement.SelectSingleNode(strXmlNode), value, IsDefinedMenuStr);
            return array;
        }

        private void getValue(XmlNode node, string value, string IsDefinedMenuStr)
        {
            if (node != null)
            {
                if (node.InnerXml.Trim() == value)
                {
                    XmlNodeList nodels = node.ParentNode.ChildNodes;
                    array = new string[nodels.Count, 2];
                    for (int i = 0; i < nodels.Count; i++)
                    {
                        // A skipped child leaves its row null rather than shrinking the array.
                        // Example: children ID, TITLE and ISMENU with "isMenu" give a null row at
                        // index 2.
                        if (nodels[i].Name.Trim() != IsDefinedMenuStr)
                        {
                            array[i, 0] = nodels[i].Name.Trim();
                            array[i, 1] = nodels[i].InnerXml.Trim();
                        }

                    }
                }
                else
                {
                    if (node.HasChildNodes)
                    {
                        node = node.FirstChild;
                        while (node != null)
                        {
                            getValue(node, value, IsDefinedMenuStr);
                            node = node.NextSibling;
                        }
                    }
                }
            }
        }

        public string[,] Select(string configtype)//菜单数据的获取
        {
            try
            {
                string[,] strArray = null;
                // Selected from the document itself, so the root element must be named DALDERIO;
                // otherwise node is null and the catch returns null.
                XmlNode node = xmlDoc.SelectSingleNode("DALDERIO");
                XmlNodeList nl = node.ChildNodes;
                for (int i = 0; i < nl.Count; i++)
                {
                    // The null check on Attributes skips text and comment children, which have no
                    // attributes.
                    if (nl.Item(i).Attributes != null && nl.Item(i).Attributes["configtype"] != null && nl.Item(i).Attributes["configtype"].Value.Trim() == configtype)//交换类型
                    {
                        foreach (XmlNode n in nl[i].ChildNodes)
                        {
                            if (n.Name.Trim().ToLower() == "rules")
                            {
                                XmlNodeList nl1 = n.ChildNodes;
                                strArray = new string[nl1.Count, 2];
                                for (int j = 0; j < nl1.Count; j++)
                                {
                                    // Keys come back wrapped, so
                                    // <rules><TITLE>Home</TITLE></rules> gives
                                    // {"$$TITLE$$","Home"}.
                                    strArray[j, 0] = "$$" + nl1[j].Name.Trim() + "$$";
                                    strArray[j, 1] = nl1[j].InnerText.Trim();
                                }
                                // The break leaves only the inner search; later siblings with the
                                // same configtype are still scanned and overwrite strArray.
                                break;
                            }
                        }
                    }
                }
                return strArray;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the trimmed text of the first child named exactly strNode (case-sensitive) under
        /// the matching configtype element.
        /// </summary>
        public string Select(string configtype, string strNode)//菜单数据的获取
        {
            try
            {
                // Returned unchanged when no configtype or child matches, while an exception
                // returns its own message, so callers get a string in every case.
                string strResult = "没有找到相应节点";
                XmlNode node = xmlDoc.SelectSingleNode("DALDERIO");
                XmlNodeList nl = node.ChildNodes;
                for (int i = 0; i < nl.Count; i++)
                {
                    if (nl.Item(i).Attributes != null && nl.Item(i).Attributes["configtype"] != null && nl.Item(i).Attributes["configtype"].Value.Trim() == configtype)//交换类型
                    {
                        foreach (XmlNode n in nl[i].ChildNodes)
                        {
                            if (n.Name.Trim() == strNode)
                            {
                                strResult = n.InnerText.Trim();
                                break;
                            }
                        }
                    }
                }
                return strResult;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /********************************************************************************************

        以下处理form的参数

        *******************************************************************************************/

        int m = 0;
        /// <summary>
        /// 更新XML节点中相应的值
        /// </summary>
        /// <param name="strXmlNode"></param>
        /// <param name="arr"></param>
        /// <returns></returns>
        public string updateValue(string strXmlNode, string[,] arr)
        {
            // The path is selected relative to the root element, and a path that selects nothing
            // throws a null reference here because no catch is present.
            strXmlNode = strXmlNode.ToUpper();
            //modity the node
            XmlNode xmlnode = xmlDoc.DocumentElement.SelectSingleNode(strXmlNode);//"DALDERIO/MENU/INDEX"
            XmlNodeList nl = xmlnode.ChildNodes;
            if (nl.Count > 0)
            {
                // For an n-by-2 array, Length is 2n and Rank is 2, so this counts n rows. Example:
                // three pairs give 6 / 2 = 3.
                for (int j = 0; j < arr.Length / arr.Rank; j++)
                {
                    for (int i = 0; i < nl.Count; i++)
                    {
                        if (nl[i].Name.Trim().ToLower() == arr[j, 0].ToLower())
                        {
                            nl[i].InnerText = arr[j, 1];
                            // This method never resets m, so the count keeps growing until
                            // updateValue(arr, keywords) resets it.
                            m++;
                        }
                    }
                }

                // The file is saved and "OK" returned even when no names matched.
                xmlDoc.Save(path);
                return "OK";
            }
            return "节点出错";
        }


        /// <summary>
        /// 更新节点，复杂的形式
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public string updateValue(string[,] arr, string keywords)
        {
            // m counts the fields changed by this call only, so "OK" means at least one field was
            // written.
            m = 0;
            updateValue(xmlDoc.DocumentElement, arr, keywords);
            if (m == 0)
                return "出现错误";
            else
                return "OK";
        }

        private void updateValue(XmlNode node, string[,] arr, string keywords)
        {
            //modity the node
            if (node != null)
            {
                // InnerText is lower-cased but keywords is not, so callers must pass keywords in
                // lower case. An ancestor matches too if its combined text equals keywords.
                if (node.InnerText.Trim().ToLower() == keywords)
                {
                    XmlNodeList nl = node.ParentNode.ChildNodes;
                    for (int j = 0; j < arr.Length / arr.Rank; j++)
                    {
                        for (int i = 0; i < nl.Count; i++)
                        {
                            // Only the node name is lower-cased, so the keys in arr[j, 0] must
                            // already be lower case.
                            if (nl[i].Name.Trim().ToLower() == arr[j, 0])
                            {
                                nl[i].InnerText = arr[j, 1];
                                m++;
                            }
                        }
                    }
                    // The file is saved once per matching group, and the walk then continues
                    // through later siblings, so several groups can be updated in one call.
                    xmlDoc.Save(path);
                }
                else
                {
                    if (node.HasChildNodes)
                    {
                        node = node.FirstChild;
                        while (node != null)
                        {
                            updateValue(node, arr, keywords);
                            node = node.NextSibling;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="strXmlNode"></param>
        /// <param name="strItem"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string addValue(string strXmlNode, string strItem, string value)
        {
            try
            {
                //add the node to parent node    
                //add child node  
                strXmlNode = strXmlNode.ToUpper(); //"DALDERIO/MENU/INDEX"
                strItem = strItem.ToUpper();
                XmlNode xmlnode = xmlDoc.DocumentElement.SelectSingleNode(strXmlNode);
                // The element name is upper-cased to fit the rest of the file's naming.
                XmlElement xmlelement = xmlDoc.CreateElement(strItem); //"NAME"
                // The value is parsed as markup, so tags in it become child nodes, and malformed
                // markup throws into the catch, which returns the message.
                xmlelement.InnerXml = value;
                // The new element is added after the target's existing children. If the path
                // selects nothing, the null reference is caught and its message returned.
                xmlnode.AppendChild(xmlelement);
                xmlDoc.Save(path);
                return "OK";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }




        /// <summary>
        /// 遍历一个node,并且把这个node里面的所有节点加入字符串数组(ranSack代表随机扫描)
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public string[] ranSack(XmlNode node)
        {
            // arrList is shared, so it is cleared before each walk; otherwise records from an
            // earlier call would remain.
            arrList.Clear();
            doRanSack(node);
            return (string[])arrList.ToArray(typeof(string));
        }

        private void doRanSack(XmlNode node)
        {
            // keyword starts each field and splitString separates the parts inside a field.
            string keyword = "!!!@@@!!!", splitString = "|||";
            if (node != null)
            {
                if (node.Name.Trim() == "URL")
                {
                    // Each URL element yields one record built from its parent and all of the
                    // parent's children.
                    XmlNodeList nl = node.ParentNode.ChildNodes;
                    string strResult0 = "";//第一个字段构成,为title和description构成
                    // The parent's DESC, when present, forms a leading "FIRSTTIEL|||" segment with
                    // no leading keyword.
                    if (node.ParentNode.Attributes["DESC"] != null) strResult0 += "FIRSTTIEL" + splitString + node.ParentNode.Attributes["DESC"].Value;
                    string strResult1 = "";//其他字段构成,将很多节点名称和值加入
                    for (int i = 0; i < nl.Count; i++)
                    {
                        string  strResult2 = "";//其他字段构成,将很多节点名称和值加入
                        if (nl[i].Attributes["DESC"] != null) strResult2 += splitString + nl[i].Attributes["DESC"].Value;
                        // Children whose markup contains a closing tag are left out, so only
                        // leaf-like children become fields. Example: parent DESC="News" with URL
                        // "a.aspx" and NAME "Home" gives
                        // "FIRSTTIEL|||News!!!@@@!!!URL|||a.aspx!!!@@@!!!NAME|||Home".
                        if (!nl[i].InnerXml.Contains("</") ) strResult1 += keyword + nl[i].Name.Trim() + splitString + nl[i].InnerXml + strResult2;
                    }
                    arrList.Add(strResult0 + strResult1);
                }
                else
                {
                    if (node.HasChildNodes)
                    {
                        node = node.FirstChild;
                        while (node != null)
                        {
                            doRanSack(node);
                            node = node.NextSibling;
                        }
                    }
                }
            }
        }

        public string[] arrTraversalNodes(string strNode,string strSplit)
        {
            string[] result = null;
            // Unlike the other lookups, the path is used as given, without upper-casing.
            XmlNode xmlnode = xmlDoc.DocumentElement.SelectSingleNode(strNode);
            if (xmlnode != null)
            {
                if (xmlnode.HasChildNodes)
                {
                    XmlNodeList nl = xmlnode.ChildNodes;
                    // The extra slot at the end holds the header entry for the node itself, after
                    // all the children.
                    result = new string[nl.Count + 1];
                    //第一条记录
                    if (xmlnode.Attributes["DESC"] != null)
                        result[nl.Count] = xmlnode.Name + strSplit + xmlnode.Attributes["DESC"].Value;
                    else
                        result[nl.Count] = xmlnode.Name + strSplit;

                    for (int i = 0; i < nl.Count; i++)
                    {
                        string strDesc = "";
                        if (nl[i].Attributes["DESC"] != null)
                            strDesc = nl[i].Attributes["DESC"].Value;
                        string strValue = "";//空节点或最后是元素的节点没有值
                        if (nl[i].LastChild != null && nl[i].LastChild.Value != null)
                            strValue = nl[i].LastChild.Value.Trim();
                        // Example: with the split "," and a child INDEX holding "1" with no DESC,
                        // the entry is "INDEX,1,". A child whose last child is an element gets an
                        // empty value.
                        result[i] = nl[i].Name.Trim() + strSplit + strValue + strSplit + strDesc;
                    }
                }
            }
            // Null when the path selects nothing or the node has no children.
            return result;
        }

        /// <summary>
        /// 此属性用于是否允许多个ＵＲＬ
        /// </summary>
        private bool IsUrl = true;
        /// <summary>
        /// Returns true when no URL element's text equals url, ignoring case. url itself is not
        /// trimmed, so surrounding spaces prevent a match.
        /// </summary>
        public bool chkUrl(string url)
        {
            IsUrl = true;
            chkUrl(xmlDoc.DocumentElement, url);
            return IsUrl;
        }

        private void chkUrl(XmlNode node, string url)
        {
            if (node != null)
            {
                if (node.Name.Trim() == "URL")
                {
                    if (node.InnerText.Trim().ToLower() == url.ToLower())
                        IsUrl = false;
                }
                // Unlike the other walks, this one keeps descending after a match and never stops
                // early; a match only clears IsUrl.
                if (node.HasChildNodes)
                {
                    node = node.FirstChild;
                    while (node != null)
                    {
                        chkUrl(node, url);
                        node = node.NextSibling;
                    }
                }
            }
        }
    }
}
