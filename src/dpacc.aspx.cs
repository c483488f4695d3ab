/*
 * Adds or edits one Master_SpecialDPAccount row from a popup form: DP ID, DP name, account ID,
 * CMBPID, account name, CM and TM codes, and charge group. On first load, Page_Load fills the
 * charge-group list and reads the session segment's membership type into _DP. It then calls
 * ShowForm, which either clears the form for a new record or loads an existing one by the numeric
 * id in the query string. ShowForm leaves Session["KeyVal"] at 0 for an add or at the record ID
 * for an edit, and on an add also sets Session["Type"] to the depository. Button1_Click reads both
 * to choose between an inline SQL update and the DPAccountInsert stored procedure, and then asks
 * the parent window to close its editwin.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BusinessLogicLayer;
using System.Data.SqlClient;

public partial class management_dpacc : System.Web.UI.Page
{
    /// <summary>
    /// Built on every request from the DBConnectionDefault app setting; all lookups and the update
    /// path use it, while the insert opens its own SqlConnection from the same setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Set only in ShowForm from a numeric query-string id; as a plain field it is 0 again on each
    /// postback, so Button1_Click relies on Session["KeyVal"] instead.
    /// </summary>
    int ID;
    /// <summary>
    /// Per-request scratch values; ar1 and ar2 hold the last two '/'-separated parts of an add id,
    /// and depository ends up as NSDL or CDSL.
    /// </summary>
    string dpid, dpname, accid, cmbpid, accname, cmcode, tmcode, ar2, ar1, depository, group;
    GenericMethod oGenericMethod;
    string CombinedQuery = string.Empty;
    /// <summary>
    /// createuser comes from the session user; lastmodifyuser and modifydate are filled only when
    /// editing, and createdate only when inserting.
    /// </summary>
    string createdate, createuser, lastmodifyuser, modifydate;
    /// <summary>
    /// Kept in ViewState so the membership type read on first load survives postbacks, where the
    /// page's fields start empty.
    /// </summary>
    public string _DP
    {
        set
        {
            ViewState["_DP"] = value;
        }
        get
        {
            return (string)ViewState["_DP"];
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a logged-in user the page only emits a call to the client-side SignOff function
        // and does no other work.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        if (!IsPostBack)
        {
            // Charge groups of type 3 become the list items; the "All" label passed here is the
            // value both save paths compare against to store group 0.
            string[,] chargeGroups = oDBEngine.GetFieldValue(" Master_ChargeGroup "," ChargeGroup_Code,ChargeGroup_Name ","ChargeGroup_Type=3", 2);
            oDBEngine.AddDataToDropDownList(chargeGroups, ddlcmpgroup, "All");
            this.ddlcmpgroup.SelectedIndex = 0;

            // Membership type of the exchange row whose TM code equals the session segment ID;
            // only the first row's value is used, and ShowForm and the AJAX query both depend on
            // it.
            _DP=(oDBEngine.GetFieldValue("Tbl_Master_CompanyExchange","exch_membershipType","exch_TMCODE='"+Session["UserSegID"].ToString()+"'",1))[0,0];

            // Must run after _DP is set, because the edit branch of ShowForm picks the company
            // label from _DP.
            ShowForm();
            
            oGenericMethod = new GenericMethod();
            string myval = Session["LastCompany"].ToString();
            string myval1 = Session["UserSegID"].ToString();
            // The returned query text is embedded in the name box's onkeyup handler and passed to
            // client-side CallAjax with GenericAjaxList; an empty result leaves the box without a
            // handler.
            CombinedQuery = oGenericMethod.GetCompanyDpDetail(_DP);

            if (CombinedQuery != string.Empty)
            {
                txtname.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + CombinedQuery + "')");
            }

        }


    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // Work is done only when client-side validation has set the hidden field to "T"; otherwise
        // the click does nothing.
        if (hdn_IsValidate.Value == "T")
        {

            int uid = Convert.ToInt32(System.Web.HttpContext.Current.Session["userid"].ToString());
            createuser = System.Web.HttpContext.Current.Session["userid"].ToString();

            // KeyVal is 0 for an add and the record ID for an edit, as ShowForm sets it; the three
            // checks below read it the same way.
            if (int.Parse(System.Web.HttpContext.Current.Session["KeyVal"].ToString()) != 0)
            {
                lastmodifyuser = System.Web.HttpContext.Current.Session["userid"].ToString();
            }
            else
            {
                lastmodifyuser = "";
            }

            if (int.Parse(System.Web.HttpContext.Current.Session["KeyVal"].ToString()) != 0)
            {
                modifydate = oDBEngine.GetDate().ToString();
            }
            else
            {
                modifydate = "";
            }
            
            if (int.Parse(System.Web.HttpContext.Current.Session["KeyVal"].ToString()) != 0)
            {


                if (txtid.Text == "")
                {
                    dpid = "";
                }
                else
                {
                    // Single quotes are doubled because these values are pasted into quoted SQL
                    // literals, e.g. a'b becomes a''b.
                    dpid = txtid.Text.ToString().Replace("'", "''");
                }
                if (txtname.Text == "")
                {
                    dpname = "";
                }
                else
                {
                    dpname = txtname.Text.ToString().Replace("'", "''");
                }
                if (txtaccid.Text == "")
                {
                    accid = "";
                }
                else
                {
                    accid = txtaccid.Text.ToString().Replace("'", "''");
                }
                if (txtcmbpid.Text == "")
                {
                    cmbpid = "";
                }
                else
                {
                    cmbpid = txtcmbpid.Text.ToString().Replace("'", "''");
                }
                if (txtaccname.Text == "")
                {
                    accname = "";
                }
                else
                {
                    accname = txtaccname.Text.ToString().Replace("'", "''");
                }
                if (txtcmcode.Text == "")
                {
                    cmcode = "";
                }
                else
                {
                    cmcode = txtcmcode.Text.ToString().Replace("'", "''");
                }
                if (txttmcode.Text == "")
                {
                    tmcode = "";
                }
                else
                {
                    tmcode = txttmcode.Text.ToString().Replace("'", "''");
                }

                // The "All" choice maps to group code 0, the same value ShowForm turns back into
                // "All" when loading.
                if (this.ddlcmpgroup.Value.ToString().Trim() == "All")
                {
                    group = "0";
                }
                else
                {
                    group = this.ddlcmpgroup.SelectedItem.Value.ToString();
                }

                // SET clause for SetFieldValue; every value, group code included, is written as a
                // quoted string.
                string UpdateQuery = "SpecialDPAccount_DPID='" + dpid + "',SpecialDPAccount_Groupcode='" + group + "', SpecialDPAccount_DPName='" + dpname +
                                     "',SpecialDPAccount_AccountID='" + accid + "', SpecialDPAccount_CMBPID='" + cmbpid + "',SpecialDPAccount_AccountName='" + accname +
                                     "',SpecialDPAccount_CMCode='" + cmcode + "', SpecialDPAccount_TMCode='" + tmcode +
                                     "',SpecialDPAccount_ModifyUser='" + lastmodifyuser + "',SpecialDPAccount_ModifyDateTime='" + modifydate + "'";

                // Reads DPID, account ID and CMBPID of every other record so an edit cannot
                // duplicate another row's combination.
                string[,] otherAccounts = oDBEngine.GetFieldValue("Master_SpecialDPAccount", "SpecialDPAccount_DPID,SpecialDPAccount_AccountID,SpecialDPAccount_CMBPID", " SpecialDPAccount_ID !=" + int.Parse(System.Web.HttpContext.Current.Session["KeyVal"].ToString()), 3);
                // Length of a 2-D array counts every cell, so dividing by the 3 columns gives the
                // row count: 4 rows give 12 / 3 = 4 iterations.
                for (int i = 0; i < otherAccounts.Length / 3; i++)
                {
                    // All three trimmed box values must equal the trimmed stored values to count
                    // as a duplicate; the raw text, not the quote-escaped copy, is compared.
                    if (txtid.Text.Trim() == otherAccounts[i, 0].ToString().Trim() && txtaccid.Text.Trim() == otherAccounts[i, 1].ToString().Trim() && txtcmbpid.Text.Trim() == otherAccounts[i, 2].ToString().Trim())
                    {
                        ClientScript.RegisterStartupScript(GetType(), "JScript1", "<script>alert('DPID,ACCID,CMBPID Combination Already Exists')</script>");
                        return;
                    }
                }

                // Saves the row whose ID is in the session, then the next script closes the
                // parent's edit window; a duplicate returns before reaching here, so the window
                // stays open.
                oDBEngine.SetFieldValue("Master_SpecialDPAccount", UpdateQuery, " SpecialDPAccount_ID='" + System.Web.HttpContext.Current.Session["KeyVal"].ToString() + "'");
                ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>parent.editwin.close();</script>");

            }
            else
            {
                SqlConnection Conn = null;
                try
                {
                    // Creation time comes from oDBEngine.GetDate and is also kept in
                    // Session["cdate"].
                    createdate = oDBEngine.GetDate().ToString();
                    Session["cdate"] = createdate;
                    string strConnection = ConfigurationSettings.AppSettings["DBConnectionDefault"];
                    Conn = new SqlConnection(strConnection);
                    Conn.Open();
                    SqlCommand myCommand = new SqlCommand("DPAccountInsert", Conn);
                    myCommand.CommandType = CommandType.StoredProcedure;
                    // The procedure reports back through @Result; a value of "0" is treated as an
                    // existing DPID, account ID and CMBPID combination.
                    SqlParameter paramResult = new SqlParameter("@Result", SqlDbType.VarChar, 20);
                    paramResult.Direction = ParameterDirection.Output;
                    // Session Type is set by the add branch of ShowForm and selects the exchange
                    // row whose internal ID becomes the segment ID; without it the parameter is
                    // not sent.
                    if (Session["Type"] != null)
                    {
                        string[,] SegmentId = oDBEngine.GetFieldValue("tbl_master_companyexchange", "exch_internalId", " exch_membershipType ='" + Session["Type"].ToString() + "'", 1);

                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_SegmentId", SegmentId[0, 0]);
                    }
                    // Values go in as parameters, so unlike the update path no quote doubling is
                    // needed; an empty box sends an empty string.
                    if (txtid.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_DPID", txtid.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_DPID", "");
                    }
                    if (txtname.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_DPName", txtname.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_DPName", "");
                    }
                    if (txtaccid.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_AccountID", txtaccid.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_AccountID", "");
                    }
                    if (txtaccname.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_AccountName", txtaccname.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_AccountName", "");
                    }
                    if (txtcmbpid.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_CMBPID", txtcmbpid.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_CMBPID", "");
                    }
                    if (txtcmcode.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_CMCode", txtcmcode.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_CMCode", "");
                    }
                    if (txttmcode.Text != "")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_TMCode", txttmcode.Text.ToString());
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_TMCode", "");
                    }
                    // Same "All" to 0 mapping as the update path.
                    if (this.ddlcmpgroup.Value.ToString().Trim() == "All")
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_Groupcode", 0);
                    }
                    else
                    {
                        myCommand.Parameters.AddWithValue("@SpecialDPAccount_Groupcode", this.ddlcmpgroup.SelectedItem.Value);
                    }
                    
                    myCommand.Parameters.AddWithValue("@SpecialDPAccount_CreateUser", createuser);
                    myCommand.Parameters.AddWithValue("@SpecialDPAccount_CreateDateTime", createdate);
                    // On this path KeyVal is 0, so the modify user sent is the empty string set
                    // above.
                    myCommand.Parameters.AddWithValue("@SpecialDPAccount_ModifyUser", lastmodifyuser);

                    myCommand.Parameters.Add(paramResult);
                    myCommand.ExecuteNonQuery();
                    string strRetResult = paramResult.Value.ToString();


                    // On "0" the alert is registered, and the close script below is registered
                    // after it in either case.
                    if (strRetResult == "0")
                    {
                        ClientScript.RegisterStartupScript(GetType(), "JScript", "<script>alert('DPID,ACCID,CMBPID Combination Already Exists')</script>");
                    }
                    ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>parent.editwin.close();</script>");
                }
                catch (Exception e2)
                {
                    // JavaScriptStringEncode keeps quotes or line breaks in the exception message
                    // from ending the alert string early.
                    ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>alert('" + HttpUtility.JavaScriptStringEncode(e2.Message) + "')</script>");
                }
                finally
                {
                    // Conn is still null if the failure happened before the connection was
                    // created, hence the check.
                    if (Conn != null)
                        Conn.Close();
                }
            }
        }
    }

    private void ShowForm()
    {
        // An id containing ADD starts a new record; e.g. ADD/5/9 splits into ADD, 5 and 9, giving
        // ar2 = 5 and ar1 = 9, so NSDL is chosen, while any other last part chooses CDSL.
        if (Request.QueryString["id"].ToString().Contains("ADD"))
        {
            string adds = Request.QueryString["id"].ToString();
            string[] Arr = adds.Split('/');
            ar2 = Arr[Arr.Length - 2];
            ar1 = Arr[Arr.Length - 1];

            if (ar1 == "9")
            {

                depository = "NSDL";
                // Only the first company DP of that depository is used; the label shows the
                // company name followed by the DP ID in brackets.
                string[,] DP = oDBEngine.GetFieldValue("tbl_master_companyDp", "dp_companyId,dp_dpid", "dp_depository='" + depository + "'", 2);
                string[,] CMP = oDBEngine.GetFieldValue("tbl_master_company", "cmp_Name", "cmp_internalid='" + DP[0,0] + "'", 1);
                this.lbl52.Text = CMP[0, 0] + '['+ DP[0, 1] + ']';
            }
            else
            {
                depository = "CDSL";
                string[,] DP = oDBEngine.GetFieldValue("tbl_master_companyDp", "dp_companyId,dp_dpid", "dp_depository='" + depository + "'", 2);
                string[,] CMP = oDBEngine.GetFieldValue("tbl_master_company", "cmp_Name", "cmp_internalid='" + DP[0, 0] + "'", 1);
                this.lbl52.Text = CMP[0, 0] + '[' + DP[0, 1] + ']';
            }

            // Read by Button1_Click on insert to look up the segment ID.
            Session["Type"] = depository;

            this.txtaccid.Text = "";
            this.txtaccname.Text = "";
            this.txtcmbpid.Text = "";
            this.txtcmcode.Text = "";
            this.txtid.Text = "";
            this.txtname.Text = "";
            this.txttmcode.Text = "";
            // KeyVal 0 makes Button1_Click take the insert path; the return skips loading a stored
            // record.
            System.Web.HttpContext.Current.Session["KeyVal"] = 0;
            return;
        }
        else if (Request.QueryString["id"] != null)
        {
            // Any other id must parse as an integer; it names the record to edit and is kept in
            // session for the save.
            ID = int.Parse(Request.QueryString["id"]);
            System.Web.HttpContext.Current.Session["KeyVal"] = ID;
        }
        string[,] accountData;

        // Both branches read the same nine columns for SpecialDPAccount_ID = ID, and the boxes
        // below take them by position.
        if (ID != 0)
        {

            accountData = oDBEngine.GetFieldValue("Master_SpecialDPAccount", "SpecialDPAccount_DPID,SpecialDPAccount_SegmentId,SpecialDPAccount_DPName,SpecialDPAccount_AccountID,SpecialDPAccount_CMBPID,SpecialDPAccount_AccountName,SpecialDPAccount_CMCode,SpecialDPAccount_TMCode,SpecialDPAccount_Groupcode", " SpecialDPAccount_ID=" + ID, 9);
        }
        else
        {
            accountData = oDBEngine.GetFieldValue("Master_SpecialDPAccount", "SpecialDPAccount_DPID,SpecialDPAccount_SegmentId,SpecialDPAccount_DPName,SpecialDPAccount_AccountID,SpecialDPAccount_CMBPID,SpecialDPAccount_AccountName,SpecialDPAccount_CMCode,SpecialDPAccount_TMCode,SpecialDPAccount_Groupcode", " SpecialDPAccount_ID=" + ID, 9);
        }

        txtid.Text = accountData[0,0];
        string segmentId = accountData[0, 1];

        // The label comes from the first exchange row with the same membership type as _DP; any
        // other _DP value leaves the label unchanged.
        if (_DP == "NSDL")
        {
            depository = "NSDL";
            string[,] CMPID = oDBEngine.GetFieldValue("tbl_master_companyexchange", "exch_compId, exch_TMCode", "exch_membershipType='" + depository + "'", 2);
            string[,] CMP = oDBEngine.GetFieldValue("tbl_master_company", "cmp_Name", "cmp_internalid='" + CMPID[0, 0] + "'", 1);
            this.lbl52.Text = CMP[0, 0] + '[' + CMPID[0, 1] + ']';
        }
        else if (_DP == "CDSL")
        {
            depository = "CDSL";
            string[,] CMPID = oDBEngine.GetFieldValue("tbl_master_companyexchange", "exch_compId, exch_TMCode", "exch_membershipType='" + depository + "'", 2);
            string[,] CMP = oDBEngine.GetFieldValue("tbl_master_company", "cmp_Name", "cmp_internalid='" + CMPID[0, 0] + "'", 1);
            this.lbl52.Text = CMP[0, 0] + '[' + CMPID[0, 1] + ']';
        }

        txtname.Text = accountData[0,2];
        txtaccid.Text = accountData[0,3];
        txtcmbpid.Text = accountData[0,4];
        txtaccname.Text = accountData[0,5];
        txtcmcode.Text = accountData[0,6];
        txttmcode.Text = accountData[0,7];

        // Group code 0 selects the "All" entry, matching how the save paths store it.
        if (accountData[0, 8].ToString().Trim() == "0")
            this.ddlcmpgroup.Value = "All";
        else
            this.ddlcmpgroup.Value = accountData[0, 8];

    }
}
