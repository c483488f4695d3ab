/*
 * Creates or edits one contact row in tbl_master_contact, using a general-details form. On the
 * first load, the dropdowns are filled from master tables. Then the page checks the id in the
 * query string. "ADD" sets default values, hides the detail tabs and stores "0" in
 * Session["KeyVal"]. Any other value loads the contact by cnt_id, using the session value when no
 * usable id is given. Session KeyVal and KeyVal_InternalID carry the current contact between
 * requests. btnSave_Click reads KeyVal to choose between updating the row and inserting through
 * the ContactInsert procedure. After an insert, it redirects back with the new cnt_id, so the next
 * load opens the new contact for editing.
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
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxTabControl;
using System.Web.Configuration;
using System.Data.SqlClient;
using BusinessLogicLayer;
using DataAccessLayer;
using EntityLayer.CommonELS;

public class management_HRrecruitmentagent_general : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    Converter objConverter = new Converter();
    /// <summary>
    /// Used for all reads on this page. btnSave_Click builds its own engine and its own
    /// SqlConnection instead.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    protected System.Web.UI.WebControls.Label lblHeader;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel1;
    protected System.Web.UI.WebControls.DropDownList CmbSalutation;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel5;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txtFirstName;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel4;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txtCode;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel10;
    protected System.Web.UI.WebControls.DropDownList cmbBranch;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel13;
    protected System.Web.UI.WebControls.DropDownList cmbSource;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel17;
    protected System.Web.UI.WebControls.TextBox txtReferedBy;
    protected System.Web.UI.WebControls.TextBox txtReferedBy_hidden;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel19;
    protected System.Web.UI.WebControls.DropDownList cmbContactStatus;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel20;
    protected System.Web.UI.WebControls.DropDownList cmbLegalStatus;
    protected DevExpress.Web.ASPxEditors.ASPxLabel ASPxLabel2;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateOfIncoorporation;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnSave;
    protected DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;
    protected System.Web.UI.WebControls.HiddenField hdReferenceBy;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    /// <summary>
    /// Is 0 on every new request. It is set only when the query string has an id, and 0 makes the
    /// loading code fall back to Session["KeyVal"].
    /// </summary>
    int ID;


    /// <summary>
    /// Typed accessor that hides the base Profile property and casts the context profile to
    /// DefaultProfile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Typed accessor that casts the running application object to the site's global_asax class.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example, A'B
    /// becomes A''B. Null comes back as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// All loading happens only on the first request. On postbacks the controls keep their posted
    /// values, and only the save handler acts.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            // Makes the date editor use the date format the Converter supplies, so shown and
            // posted dates follow that format.
            DateOfIncoorporation.EditFormatString = objConverter.GetDateFormat();
            txtReferedBy.Attributes.Add("onkeyup", "CallList(this,'referedby',event)");

            // The dropdowns must be filled before any SelectedValue is set below. A value that is
            // not in a list's items makes the assignment throw.
            DDLBind();
            // Written on every first load, in both add and edit mode.
            Session["ContactType"] = "Relationship Manager";

            // An id that is missing (null) also enters this branch, which then loads the contact
            // whose cnt_id is in Session["KeyVal"].
            if (Request.QueryString["id"] != "ADD")
            {
                string[,] InternalId;

                if (Request.QueryString["id"] != null)
                {
                    // int.Parse throws on a non-numeric id. A valid id is also saved in session,
                    // so postbacks and later loads can find the contact.
                    ID = int.Parse(Request.QueryString["id"]);
                    HttpContext.Current.Session["KeyVal"] = ID;
                }
                if (ID != 0)
                {
                    InternalId = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_internalId", "cnt_id=" + ID, 1);//Set Internal ID And Keep In Session
                }
                else
                {
                    // The session value is put into the filter as it is, so this depends on KeyVal
                    // having been set by an earlier request.
                    InternalId = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_internalId", "cnt_id=" + HttpContext.Current.Session["KeyVal"], 1);
                }
                // Only the first cell is kept. The later header lookup depends on this internal
                // ID.
                HttpContext.Current.Session["KeyVal_InternalID"] = InternalId[0, 0];

                string[,] ContactData;
                if (ID != 0)
                {
                    // The column order sets the indices that ValueAllocation reads: 1 salutation,
                    // 2 first name, 5 short name, 6 branch, 9 DOB, 11 legal status, 18 source, 19
                    // referred-by, 21 status. The CASE maps one fixed date literal to null. That
                    // null lets ValueAllocation skip setting the date editor.
                    ContactData = oDBEngine.GetFieldValue("tbl_master_contact",
                                "cnt_ucc, cnt_salutation,  cnt_firstName, cnt_middleName, cnt_lastName, cnt_shortName, cnt_branchId, cnt_sex, cnt_maritalStatus, case cnt_DOB when '1/1/1900 12:00:00 AM' then null else cnt_DOB end as cnt_DOB,case cnt_anniversaryDate when '1/1/1900 12:00:00 AM' then null else cnt_anniversaryDate end as cnt_anniversaryDate, cnt_legalStatus, cnt_education, cnt_profession, cnt_organization, cnt_jobResponsibility, cnt_designation, cnt_industry, cnt_contactSource, cnt_referedBy, cnt_contactType, cnt_contactStatus",
                                " cnt_id=" + ID, 22);
                }
                else
                {
                    ContactData = oDBEngine.GetFieldValue("tbl_master_contact",
                                "cnt_ucc, cnt_salutation,  cnt_firstName, cnt_middleName, cnt_lastName, cnt_shortName, cnt_branchId, cnt_sex, cnt_maritalStatus, case cnt_DOB when '1/1/1900 12:00:00 AM' then null else cnt_DOB end as cnt_DOB,case cnt_anniversaryDate when '1/1/1900 12:00:00 AM' then null else cnt_anniversaryDate end as cnt_anniversaryDate, cnt_legalStatus, cnt_education, cnt_profession, cnt_organization, cnt_jobResponsibility, cnt_designation, cnt_industry, cnt_contactSource, cnt_referedBy, cnt_contactType, cnt_contactStatus",
                                " cnt_id=" + HttpContext.Current.Session["KeyVal"], 22);
                }
                ValueAllocation(ContactData);
            }
            else
            {
                //Set All Default Value 
                CmbSalutation.SelectedValue = "24";
                this.txtFirstName.Text = "";
                this.txtCode.Text = "";
                cmbBranch.SelectedIndex.Equals(0);
                this.DateOfIncoorporation.Value = "";
                cmbLegalStatus.SelectedValue = "3";
                cmbSource.SelectedIndex.Equals(0);
                cmbContactStatus.SelectedIndex.Equals(0);

                // In add mode, the detail tabs are hidden, because no contact row exists yet to
                // attach them to.
                DisabledTabPage();

                // "0" is the marker btnSave_Click checks to choose the insert path.
                HttpContext.Current.Session["KeyVal"] = "0";
                HttpContext.Current.Session["KeyVal_InternalID"] = string.Empty;
            }
            // Builds a header of the form "First Middle Last [Short]", with null name parts
            // treated as empty and a space between each part.
            string[,] fullname = oDBEngine.GetFieldValue(" tbl_master_contact ",
                                " case when cnt_firstName is null then '' else cnt_firstName end + ' '+case when cnt_middleName is null then '' else cnt_middleName end+ ' '+case when cnt_lastName is null then '' else cnt_lastName end+' ['+cnt_shortName+']' as name ",
                                " cnt_internalId='" + HttpContext.Current.Session["KeyVal_InternalID"] + "'", 1);
            // The header is set in uppercase unless the first cell is the string "n".
            if (fullname[0, 0] != "n")
                lblHeader.Text = fullname[0, 0].ToUpper();
        }
    }




    /// <summary>
    /// Each list is filled from a two-column lookup of id and display text, sorted by the display
    /// column. The id becomes the value that the save code writes back.
    /// </summary>
    public void DDLBind()
    {
        string[,] ContactType = oDBEngine.GetFieldValue("tbl_master_salutation", "sal_id, sal_name", null, 2, "sal_name");
        oDBEngine.AddDataToDropDownList(ContactType, CmbSalutation);

        ContactType = oDBEngine.GetFieldValue("tbl_master_branch", "branch_id, branch_description ", null, 2, "branch_description");
        oDBEngine.AddDataToDropDownList(ContactType, cmbBranch);

        ContactType = oDBEngine.GetFieldValue(" tbl_master_ContactSource", "cntsrc_id, cntsrc_sourcetype", null, 2, "cntsrc_sourcetype");
        oDBEngine.AddDataToDropDownList(ContactType, cmbSource);

        ContactType = oDBEngine.GetFieldValue(" tbl_master_contactstatus", "cntstu_id, cntstu_contactStatus", null, 2, "cntstu_contactStatus");
        oDBEngine.AddDataToDropDownList(ContactType, cmbContactStatus);



        ContactType = oDBEngine.GetFieldValue("tbl_master_legalstatus", "lgl_id, lgl_legalStatus", null, 2, "lgl_legalStatus");
        oDBEngine.AddDataToDropDownList(ContactType, cmbLegalStatus);
    }

    /// <summary>
    /// Each named tab must exist in the page control markup. If FindByName returns null, setting
    /// Visible throws.
    /// </summary>
    public void DisabledTabPage()
    {
        TabPage tabpage;
        tabpage = ASPxPageControl1.TabPages.FindByName("CorresPondence");
        tabpage.Visible = false;
        tabpage = ASPxPageControl1.TabPages.FindByName("ContactPreson");
        tabpage.Visible = false;
        tabpage = ASPxPageControl1.TabPages.FindByName("BankDetails");
        tabpage.Visible = false;
        tabpage = ASPxPageControl1.TabPages.FindByName("DPDetails");
        tabpage.Visible = false;
        tabpage = ASPxPageControl1.TabPages.FindByName("Documents");
        tabpage.Visible = false;
        tabpage = ASPxPageControl1.TabPages.FindByName("GroupMember");
        tabpage.Visible = false;
    }

    /// <summary>
    /// Copies a loaded row into the form. For the dropdowns, an empty cell leaves the current
    /// selection in place. Any exception is swallowed, so a failure, such as a stored id missing
    /// from a list, leaves that field and every later field unset.
    /// </summary>
    public void ValueAllocation(string[,] ContactData)
    {

        try
        {
            if (ContactData[0, 1] != "")
            {
                CmbSalutation.SelectedValue = ContactData[0, 1];
            }
            else
            {
                CmbSalutation.SelectedIndex.Equals(0);
            }
            this.txtFirstName.Text = ContactData[0, 2];
            this.txtCode.Text = ContactData[0, 5];

            if (ContactData[0, 6] != "")
            {
                cmbBranch.SelectedValue = ContactData[0, 6];
            }
            else
            {
                cmbBranch.SelectedIndex.Equals(0);
            }
            // Unlike the other fields, the date is checked for null rather than empty, which
            // matches the CASE mapping in the load query.
            if (ContactData[0, 9] != null)
            {
                this.DateOfIncoorporation.Value = Convert.ToDateTime(ContactData[0, 9]);
            }

            if (ContactData[0, 11] != "")
            {
                cmbLegalStatus.SelectedValue = ContactData[0, 11];
            }
            else
            {
                cmbLegalStatus.SelectedIndex.Equals(0);
            }
            if (ContactData[0, 18] != "")
            {
                cmbSource.SelectedValue = ContactData[0, 18];
            }
            else
            {
                cmbSource.SelectedIndex.Equals(0);
            }
            txtReferedBy.Text = ContactData[0, 19];
            if (ContactData[0, 21] != "")
            {
                cmbContactStatus.SelectedValue = ContactData[0, 21];
            }
            else
            {
                cmbContactStatus.SelectedIndex.Equals(0);
            }
        }
        catch
        {
        }


    }

    /// <summary>
    /// Saves the form. A Session["KeyVal"] other than "0" updates the existing row, and otherwise a
    /// new contact is inserted.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        DBEngine objengine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);


        string strQuery, strConnection;

        // KeyVal holds the boxed int id in edit mode or the string "0" in add mode, so comparing
        // with ToString covers both. This reads Session directly, so it throws if the session has
        // no KeyVal.
        if (HttpContext.Current.Session["KeyVal"].ToString() != "0")
        {
            DateTime CreateDate = objengine.GetDate();
            strQuery = CreateDate.ToString();
            // The first assignment saves the engine's date as text for lastModifyDate. The id
            // values from the dropdowns go in unquoted, while free-text fields are escaped and
            // quoted. A null date becomes an empty string through Convert.ToString.
            strQuery = "cnt_salutation=" + CmbSalutation.SelectedItem.Value + ",  cnt_firstName='" + EscapeSql(this.txtFirstName.Text) + "', cnt_shortName='" + EscapeSql(this.txtCode.Text) + "', cnt_branchId=" + cmbBranch.SelectedItem.Value + ",  cnt_DOB='" + Convert.ToString(this.DateOfIncoorporation.Value) + "',  cnt_legalStatus=" + cmbLegalStatus.SelectedItem.Value + ",  cnt_contactSource=" + cmbSource.SelectedItem.Value + ", cnt_referedBy='" + EscapeSql(txtReferedBy.Text) + "', cnt_contactType='" + Session["requesttype"].ToString() + "', cnt_contactStatus=" + cmbContactStatus.SelectedItem.Value + ", lastModifyDate ='" + strQuery + "', lastModifyUser=" + HttpContext.Current.Session["userid"];
            // The session id is placed in the filter as it is, to pick the row to update.
            objengine.SetFieldValue("tbl_master_contact", strQuery, " cnt_id=" + HttpContext.Current.Session["KeyVal"]);

        }
        else
        {
            // Declared outside the try so that finally can close the connection, even when opening
            // it or running the procedure fails.
            SqlConnection conn = null;
            try
            {
                strConnection = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
                conn = new SqlConnection(strConnection);
                conn.Open();
                SqlCommand SqlCmd = new SqlCommand("ContactInsert", conn);
                SqlCmd.CommandType = CommandType.StoredProcedure;
                SqlParameter sqlprm_Contact_Id;
                // The procedure returns the new contact's internal ID, up to 50 characters,
                // through this output parameter.
                sqlprm_Contact_Id = new System.Data.SqlClient.SqlParameter("@result", System.Data.SqlDbType.VarChar, 50);
                sqlprm_Contact_Id.Direction = System.Data.ParameterDirection.Output;


                SqlCmd.Parameters.AddWithValue("@contacttype", "Vendor");

                SqlCmd.Parameters.AddWithValue("@cnt_ucc", "");

                SqlCmd.Parameters.AddWithValue("@cnt_salutation", CmbSalutation.SelectedItem.Value);

                SqlCmd.Parameters.AddWithValue("@cnt_firstName", this.txtFirstName.Text);

                SqlCmd.Parameters.AddWithValue("@cnt_middleName", "");

                SqlCmd.Parameters.AddWithValue("@cnt_lastName", "");

                SqlCmd.Parameters.AddWithValue("@cnt_shortName", this.txtCode.Text);

                SqlCmd.Parameters.AddWithValue("@cnt_branchId", cmbBranch.SelectedItem.Value);

                SqlCmd.Parameters.AddWithValue("@cnt_sex", "");

                SqlCmd.Parameters.AddWithValue("@cnt_maritalStatus", "");

                SqlCmd.Parameters.Add(sqlprm_Contact_Id);

                // An empty date editor is sent as an empty string, as are the fields this form
                // does not collect.
                if (this.DateOfIncoorporation.Value != null)
                    SqlCmd.Parameters.AddWithValue("@cnt_DOB", this.DateOfIncoorporation.Value.ToString());
                else
                    SqlCmd.Parameters.AddWithValue("@cnt_DOB", "");

                SqlCmd.Parameters.AddWithValue("@cnt_anniversaryDate", "");

                SqlCmd.Parameters.AddWithValue("@cnt_legalStatus", cmbLegalStatus.SelectedItem.Value);

                SqlCmd.Parameters.AddWithValue("@cnt_education", "");

                SqlCmd.Parameters.AddWithValue("@cnt_profession", "");

                SqlCmd.Parameters.AddWithValue("@cnt_organization", "");

                SqlCmd.Parameters.AddWithValue("@cnt_jobResponsibility", "");

                SqlCmd.Parameters.AddWithValue("@cnt_designation", "");

                SqlCmd.Parameters.AddWithValue("@cnt_industry", "");
                SqlCmd.Parameters.AddWithValue("@RPartner", "");
                SqlCmd.Parameters.AddWithValue("@cnt_RegistrationDate", "");


                SqlCmd.Parameters.AddWithValue("@cnt_rating", "");
                SqlCmd.Parameters.AddWithValue("@cnt_reason", "");

                SqlCmd.Parameters.AddWithValue("@cnt_contactSource", cmbSource.SelectedItem.Value);

                SqlCmd.Parameters.AddWithValue("@cnt_referedBy", this.txtReferedBy.Text);

                SqlCmd.Parameters.AddWithValue("@cnt_contactType", Session["requesttype"].ToString());

                SqlCmd.Parameters.AddWithValue("@cnt_contactStatus", cmbContactStatus.SelectedItem.Value);

                SqlCmd.Parameters.AddWithValue("@lastModifyUser", HttpContext.Current.Session["userid"]);
                SqlCmd.Parameters.AddWithValue("@bloodgroup", "");
                SqlCmd.Parameters.AddWithValue("@WebLogIn", "");
                SqlCmd.Parameters.AddWithValue("@PassWord", "");

                // The output value can be read only after the command has run. The connection is
                // then closed before the lookup, which goes through the engine.
                SqlCmd.ExecuteNonQuery();
                string strContactInternalId = sqlprm_Contact_Id.Value.ToString();
                conn.Close();


                string[,] strContactId;

                // Converts the returned internal ID into the numeric cnt_id, which the page's
                // query string expects.
                strContactId = objengine.GetFieldValue(" tbl_master_contact", " cnt_id", " cnt_internalId='" + strContactInternalId + "'", 1);
                // Passing false as the second argument lets the request finish without aborting
                // the thread, so the finally block still runs normally. If the lookup returns "n",
                // there is no redirect.
                if (strContactId[0, 0].ToString() != "n")
                    Response.Redirect("HRrecruitmentagent_general.aspx?id=" + strContactId[0, 0].ToString(), false);
            }
            catch
            {
                // Every exception in the insert path, including a failed connection or lookup,
                // shows this same alert.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Script", "<script>alert('Code Already Exists !')</script>");
            }
            finally
            {
                // Close may have run already after ExecuteNonQuery. Calling Close again on a
                // closed SqlConnection does no harm.
                if (conn != null)
                    conn.Close();
            }
        }
    }

}
