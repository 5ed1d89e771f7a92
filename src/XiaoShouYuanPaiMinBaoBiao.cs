/*
 * Builds a per-salesperson, per-month sales report on the Kingdee BOS report framework. For each
 * month in the filter's date range, it totals every salesperson's outbound sales, a computed cost,
 * returns and monthly target, then derives gross margin, final sales and a completion rate.
 * Initialize, GetReportHeaders and GetSummaryColumnInfo describe the list, its columns and which
 * columns are summed. BuilderReportSqlAndTempTable fills the framework's temp table with one row
 * per salesperson and month. GetReportTitles reads the same filter keys (FDate, FDate1,
 * F_PAEZ_XiaoShouYuan_Id), shows the chosen salesperson and dates, and rebuilds the same monthly
 * union to compute one overall completion rate. Salespeople are matched to employees by staff
 * number and grouped by employee name throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace weltetra
{
    /// <summary>
    /// Display name attached to the class; the name shown on the report itself is set separately in
    /// Initialize.
    /// </summary>
    [System.ComponentModel.Description("销售员排名表")]
    public class XiaoShouYuanPaiMinBaoBiao : SysReportBaseService
    {
        /// <summary>
        /// Calls base.Initialize first, then sets the report's properties over whatever the base
        /// set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // None of the union's columns is named FIDENTITYID, so the temp table can only get
            // this identity column from the KSQL_SEQ expression added in
            // BuilderReportSqlAndTempTable.
            this.ReportProperty.IdentityFieldName = "FIDENTITYID";
            this.ReportProperty.ReportType = ReportType.REPORT_LIST;
            // Turns on group summaries, which total the columns returned by GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            // The report name shown to the user comes from this LocaleValue, built with the
            // current user's locale id, not from the Description attribute.
            this.ReportProperty.ReportName = new LocaleValue("浏览销售员销售指标录入明细表", base.Context.UserLocale.LCID);
            var decimalContral = new DecimalControlField()
            {
                ByDecimalControlFieldName = "xiaoshouer",
                DecimalControlFieldName = "FAMOUNTDIGITS"
            };
        }

        /// <summary>
        /// 返回报表列头定义
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each key must equal a column name in the temp table, which is built with select *
            // from the monthly union plus ZuiZhongXiaoShouEr; renaming an alias in the SQL without
            // renaming it here leaves the column unmatched.
            var header = new ReportHeader();

            // Employee name, which is also the grouping and join key in every subquery, so
            // salesperson ids that share one name appear as one row.
            header.AddChild("XiaoShouYuanName", new LocaleValue("销售员", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            // Month text in yyyy-mm form, taken from the month list query, for example 2020-08.
            header.AddChild("YueFeng", new LocaleValue("月份", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            // Sum of the monthly target entries joined by employee name; stays null when no target
            // row matches that name.
            header.AddChild("XiaoShouZhiBiao", new LocaleValue("当月指标", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Sum of FALLAMOUNT_LC over the salesperson's outbound entries dated in that month and
            // inside the filter range.
            header.AddChild("XiaoShouEr", new LocaleValue("销售额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Per entry, either F_KD_DECIMAL times 1.16 times FCostPrice times quantity for
            // material groups numbered from 05, or the price-list default price times quantity,
            // summed per salesperson.
            header.AddChild("XiaoShouChenBen", new LocaleValue("销售成本", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Sales minus cost minus returns, with missing returns taken as 0; for example, 1000
            // sales, 600 cost and 100 returns give 300.
            header.AddChild("MaoLi", new LocaleValue("毛利", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Sum of return entry amounts for the month, shown as 0 instead of null when the
            // salesperson has no returns.
            header.AddChild("TuiHuoJinEr", new LocaleValue("退货金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Sales minus returns, computed in the final wrapping query; for example, 1000 sales
            // and 100 returns give 900.
            header.AddChild("ZuiZhongXiaoShouEr", new LocaleValue("最终销售额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // A completion rate is (sales minus returns) divided by target, times 100. It is null
            // when there is no target row, and 100 when the target is exactly zero, as in the title.
            header.AddChild("WanChenlv", new LocaleValue("当月指标完成率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);




            return header;
        }
        /// <summary>
        /// 设定要进行合计的列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // WanChenlv is left out, so the summary row carries no rate; GetReportTitles computes
            // an overall rate for the title instead.
            var summaryCols = new List<Kingdee.BOS.Core.Report.SummaryField>();
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("XiaoShouZhiBiao", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("XiaoShouEr", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("XiaoShouChenBen", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("MaoLi", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("TuiHuoJinEr", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            summaryCols.Add(new Kingdee.BOS.Core.Report.SummaryField("ZuiZhongXiaoShouEr", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            return summaryCols;
        }
        /// <summary>
        /// Called with the name of the table the framework will read, and must create and fill it;
        /// the work is done in SQL, one SELECT per month joined by UNION ALL and written with
        /// SELECT INTO.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Holds the filter values read below; FDate and FDate1 go into the SQL as text, with
            // single quotes doubled.
            DynamicObject customParam = filter.FilterParameter.CustomFilter;
            var strsDate = Convert.ToString(customParam["FDate"]);
            var strsDate1 = Convert.ToString(customParam["FDate1"]);
            var strsSQL1 = "";
            long salesmanId;
            // If the id text is not a whole number, TryParse leaves salesmanId at 0.
            long.TryParse(customParam["F_PAEZ_XiaoShouYuan_Id"].ToString(), out salesmanId);
            // Both "0" and "-1" count as no salesperson chosen, so strsSQL1 stays empty and every
            // salesperson is listed.
            if (customParam["F_PAEZ_XiaoShouYuan_Id"].ToString() != "0" && customParam["F_PAEZ_XiaoShouYuan_Id"].ToString() != "-1")
            {
                // Filters by name, not id: the subquery maps the id to an employee name through
                // the staff number, the same path that produces XiaoShouYuanName. Because it is
                // compared with =, it must return at most one distinct name, and other salespeople
                // who share that name are kept too.
                strsSQL1 = string.Format(@" and XiaoShouYuanName = (select distinct FNAME  from V_BD_SALESMAN XSY --销售员表 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
									    where XSY.fid = '{0}'
										)", salesmanId
                                           );
            }

            // sequence号 用于排序
            KSQL_SEQ = string.Format(KSQL_SEQ, "XiaoShouYuanName");
            try
            {
                //如开始时间 2020-08-01 结束时间 2020-11-07 返回格式形如 2020-08,2020-09,2020-10,2020-11，用来获取月份范围
                var strsSql = string.Format(@"/*dialect*/
select convert(varchar(7),DATEADD(month,number,'{0}'),120) AS Year_Month  
from master.dbo.spt_values  
where type='p' AND number <= DATEDIFF(month,'{0}','{1}') ", strsDate.Replace("'", "''"), strsDate1.Replace("'", "''"));

                // spt_values rows of type 'p' supply the numbers 0, 1, 2 and so on. For 2020-08-01
                // to 2020-11-07, DATEDIFF gives 3, so numbers 0 to 3 produce four month rows. If
                // the end is before the start, DATEDIFF is negative, no rows return and txt2 stays
                // empty.
                DataSet ds = DBUtils.ExecuteDataSet(this.Context, strsSql);

                // txt1 collects the per-month SELECTs, txt2 the final statement, and y the month
                // being built.
                string txt1 = string.Empty;
                string txt2 = string.Empty;
                string y = string.Empty;
                if (ds.Tables.Count > 0)
                {
                    // In each part, table1 totals sales and cost per salesperson id and name, and
                    // table2 merges ids sharing a name. table4 adds that name's summed target and
                    // table5 its month's returns. Cost uses the 05 branch when SUBSTRING from 0
                    // for 3 yields 05; it returns two characters, so group 0501 gives 05.
                    // Otherwise it uses the highest default price among price lists valid over the
                    // whole range. The locale 2052 conditions sit in WHERE, so entries without
                    // such localized material and group rows drop out.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        //时间范围内的月
                        y = ds.Tables[0].Rows[i][0].ToString();
                        //时间范围内的某月每个销售员的销售额
                        txt1 += string.Format(@"/*dialect*/
                                        select  
                                        '{0}' YueFeng,
                                        XiaoShouYuanName,
                                        XiaoShouZhiBiao, 
                                        XiaoShouEr,
                                        XiaoShouChenBen,
                                        XiaoShouEr - XiaoShouChenBen-(case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end) MaoLi, 
                                        case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end as TuiHuoJinEr, 
                                        case when XiaoShouZhiBiao = 0 then 100 else cast(round(((XiaoShouEr-(case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end))/XiaoShouZhiBiao)*100,100) as  numeric(38,2)) end as WanChenlv
                                        from(
                                        select    
                                        XiaoShouYuanName, 
                                        cast(round(sum(XiaoShouEr),100) as  numeric(38,2)) as XiaoShouEr, 
                                        cast(round(sum(XiaoShouCB),100) as  numeric(38,2)) as  XiaoShouChenBen
                                        from
                                        (
                                        select YG_TI.FNAME as XiaoShouYuanName,
                                        sum(FALLAMOUNT_LC) as XiaoShouEr,
                                        cast(round(sum(case when  SUBSTRING(T_BD_MATERIALGROUP.FNUMBER,0,3) = '05' then T_BD_MATERIAL.F_KD_DECIMAL * 1.16 * XSCKD_TI_F.FCostPrice* (T_SAL_OUTSTOCKENTRY.FREALQTY) else  T_SAL_PRICELISTENTRY.FDEFAULTPRICEO*(T_SAL_OUTSTOCKENTRY.FREALQTY) end),100) as  numeric(38,2))  as XiaoShouCB
                                        From T_SAL_OUTSTOCK XSCKD --销售出库单
                                        left join T_SAL_OUTSTOCKENTRY_F XSCKD_TI_F --销售出库单明细表
                                        on XSCKD.FID = XSCKD_TI_F.FID  
                                        --left join T_SAL_OUTSTOCKENTRY_R XSCKD_TI_R 
                                        --on XSCKD_TI_R.FID = XSCKD.FID
                                        left join V_BD_SALESMAN XSY --销售员表
                                        on  XSY.fid = XSCKD.FSALESMANID 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
                                        left join T_SAL_OUTSTOCKENTRY on T_SAL_OUTSTOCKENTRY.FENTRYID=XSCKD_TI_F.FENTRYID
									left join T_BD_MATERIAL on T_SAL_OUTSTOCKENTRY.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表
left join T_BD_MATERIAL_L on T_BD_MATERIAL_L.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表_L
left join T_BD_MATERIALGROUP_L on T_BD_MATERIALGROUP_L.FID=T_BD_MATERIAL.FMATERIALGROUP --物料分组表_L
left join (select T_BD_MATERIAL.FNUMBER,max(FDEFAULTPRICEO) FDEFAULTPRICEO from T_SAL_PRICELISTENTRY left join T_SAL_PRICELIST  on T_SAL_PRICELIST.FID=T_SAL_PRICELISTENTRY.FID left join T_BD_MATERIAL on T_BD_MATERIAL.FMATERIALID=T_SAL_PRICELISTENTRY.FMATERIALID  where  T_SAL_PRICELIST.FFORBIDSTATUS='A' and T_SAL_PRICELISTENTRY.FEFFECTIVEDATE<='{1}' and T_SAL_PRICELISTENTRY.FEXPRIYDATE>='{2}'  group by T_BD_MATERIAL.FNUMBER ) T_SAL_PRICELISTENTRY  on T_BD_MATERIAL.FNUMBER=T_SAL_PRICELISTENTRY.FNUMBER --销售价目表_价格明细
left join T_BD_MATERIALGROUP on T_BD_MATERIALGROUP.fid=T_BD_MATERIALGROUP_L.fid --物料分组表
                                        where  
                                        (XSCKD.FDATE >= CONVERT(datetime ,'{1}',101) 
                                        and XSCKD.FDATE <=CONVERT(datetime ,'{2}',101))
                                        and CONVERT(varchar(7),XSCKD.FDATE,120) = '{0}' and T_BD_MATERIAL_L.FLOCALEID=2052 and T_BD_MATERIALGROUP_L.FLOCALEID=2052
                                        --and XSCKD_TI_R.FSRCTYPE!='SAL_OUTSTOCK'
                                        group by XSY.fid,YG_TI.FNAME
                                        )table1
                                        group by XiaoShouYuanName

                                        )
                                        table2
                                        left  join  
                                        (
                                        select cast(round(F_PAEZ_DANYUEZHIBIAO,100) as  numeric(38,2)) as XiaoShouZhiBiao,FNAME from (
                                        select  sum(F_PAEZ_DANYUEZHIBIAO) as  F_PAEZ_DANYUEZHIBIAO ,  YG_TI.FNAME as FNAME
                                        from PAEZ_t_Cust_Entry100013 
                                        left join  PAEZ_t_Cust_Entry100012 on PAEZ_t_Cust_Entry100013.FID = PAEZ_t_Cust_Entry100012.FID  
                                        left join V_BD_SALESMAN XSY --销售员表
                                        on  XSY.fid = PAEZ_t_Cust_Entry100013.F_PAEZ_XIAOSHOURENYUAN 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
                                        and  (PAEZ_t_Cust_Entry100012.FDATECREATE >= CONVERT(datetime ,'{1}',101) 
                                        and PAEZ_t_Cust_Entry100012.FDATECREATE <=CONVERT(datetime ,'{2}',101)) 

                                        and CONVERT(varchar(7),PAEZ_t_Cust_Entry100012.FDATECREATE,120) = '{0}'
                                        group by YG_TI.FNAME )table3


                                        )table4 on  table2.XiaoShouYuanName = table4.FNAME 
                                        
                                        
										left join (
										
										select  cast(round( sum(XSTHDMX.FALLAMOUNT_LC),100) as  numeric(38,2)) as TuiHuoJinEr,YG.FSTAFFNUMBER,YG_TI.FNAME  from 
										T_SAL_RETURNSTOCKENTRY_F XSTHDMX --销售退货单明细 
										left join  T_SAL_RETURNSTOCK  XSTHD on XSTHD.FID  = XSTHDMX.FID--销售退货单 
										left join V_BD_SALESMAN XSY --销售员表
										on  XSY.fid = XSTHD.FSALESMANID 
										left join T_HR_EMPINFO YG--员工表
										on YG.FSTAFFNUMBER = XSY.FNUMBER
										left join T_HR_EMPINFO_L YG_TI--员工明细表
										on YG_TI.FID=YG.FID 

										where
                                        (XSTHD.FDATE >= CONVERT(datetime ,'{1}',101) 
                                        and XSTHD.FDATE <=CONVERT(datetime ,'{2}',101))
                                        and CONVERT(varchar(7),XSTHD.FDATE,120) = '{0}'
										group by YG.FSTAFFNUMBER,YG_TI.FNAME
										)table5 on table5.FNAME = table2.XiaoShouYuanName


                                        union all ", y, strsDate.Replace("'", "''"), strsDate1.Replace("'", "''"));

                    }

                    if (txt1 != "")
                    {

                        // Each month's SELECT ends in "union all" plus a trailing space, ten
                        // characters, so removing the last ten leaves the parts joined only by
                        // UNION ALL. If that literal suffix changes, this count must change with
                        // it.
                        txt1 = txt1.Remove(txt1.Length - 10, 10);
                        // Wraps the union, adds ZuiZhongXiaoShouEr and the KSQL_SEQ column, and
                        // creates tableName through SELECT INTO, so that table must not already
                        // exist. Rows whose sales found no employee name, null or empty, are
                        // dropped here before the salesperson filter applies, and rows come out
                        // ordered by name and then month.
                        txt2 += string.Format(@"/*dialect*/           
                            select *,XiaoShouEr -  (case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end) as ZuiZhongXiaoShouEr
                            ,{0} into {1}
                            from({2})table4 
                            where 1=1 
                            and  XiaoShouYuanName is not null  
                            and XiaoShouYuanName <> '' 
                            {3}
                            order by XiaoShouYuanName,YueFeng "
                                            , KSQL_SEQ, tableName, txt1, strsSQL1);
                    }

                }
                // Runs the one statement that creates and fills tableName; no rows come back to
                // C#.
                DBUtils.Execute(this.Context, txt2);
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        /// <summary>
        /// 返回报表的表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles hold the chosen salesperson's name or 所有, the two dates as entered, and an
            // overall completion rate from a second pass over the same monthly data.
            ReportTitles reportTitles = new ReportTitles();
            var strS = Convert.ToString(filter.FilterParameter.CustomFilter["FDate"]);
            var strS1 = Convert.ToString(filter.FilterParameter.CustomFilter["FDate1"]);
            long salesmanId;
            // Parsed the same way as in BuilderReportSqlAndTempTable, so a non-numeric id becomes
            // 0.
            long.TryParse(filter.FilterParameter.CustomFilter["F_PAEZ_XiaoShouYuan_Id"].ToString(), out salesmanId);
            var strsSQL1 = "";
            // Id clause that is only used when a salesperson is chosen, embedded in the name
            // lookup below.
            strsSQL1 = " and V_BD_SALESMAN_L.fid =" + salesmanId;
            if (filter.FilterParameter.CustomFilter["F_PAEZ_XiaoShouYuan_Id"].ToString() != "0" &&
                filter.FilterParameter.CustomFilter["F_PAEZ_XiaoShouYuan_Id"].ToString() != "-1")
            {
                // Reads the name from the localized salesperson view rows with FLOCALEID '2052',
                // while the report body shows the linked employee's name.
                strsSQL1 = string.Format(@"/*dialect*/
                                    select FNAME 
                                    from V_BD_SALESMAN_L
                                    where
                                    V_BD_SALESMAN_L.FLOCALEID ='2052' {0}
                                    ",strsSQL1);

                var ds = DBUtils.ExecuteDataSet(this.Context, strsSQL1);
                // Reads the first row directly, so the chosen id needs a matching localized row.
                reportTitles.AddTitle("F_PAEZ_XiaoShouRuan", ds.Tables[0].Rows[0][0].ToString());
            }
            else
            {
                // Shown for ids 0 and -1, the same cases in which the body applies no salesperson
                // filter.
                reportTitles.AddTitle("F_PAEZ_XiaoShouRuan", "所有");//销售员
            }

            // Convert.ToString never returns null, so in practice only the empty-string check has
            // any effect.
            if (strS != "" && strS != null)
            {
                // The date is shown exactly as the filter text, without reformatting.
                reportTitles.AddTitle("F_PAEZ_Date", strS);//开始时间
            }
            if (strS1 != "" && strS1 != null)
            {
                reportTitles.AddTitle("F_PAEZ_Date1", strS1);//结束时间
            }




            // The rate below rebuilds the body's monthly union from the same filter values, so it
            // covers the same salespeople and months as the list.
            var customParam = filter.FilterParameter.CustomFilter; var strsDate = Convert.ToString(customParam["FDate"]);
            var strsDate1 = Convert.ToString(customParam["FDate1"]);
            var strsSQL3 = "";
            // Same employee-name filter as strsSQL1 in BuilderReportSqlAndTempTable, using the
            // salesmanId parsed above.
            if (customParam["F_PAEZ_XiaoShouYuan_Id"].ToString() != "0" && customParam["F_PAEZ_XiaoShouYuan_Id"].ToString() != "-1")
            {
                strsSQL3 = string.Format(@" and XiaoShouYuanName = (select distinct FNAME  from V_BD_SALESMAN XSY --销售员表 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
									    where XSY.fid = '{0}'
										)", salesmanId
                                           );
            }

            // sequence号 用于排序
            KSQL_SEQ = string.Format(KSQL_SEQ, "XiaoShouYuanName");
            //如开始时间 2020-08-01 结束时间 2020-11-07 返回格式形如 2020-08,2020-09,2020-10,2020-11，用来获取月份范围
            var strsSql = string.Format(@"/*dialect*/
select convert(varchar(7),DATEADD(month,number,'{0}'),120) AS Year_Month  
from master.dbo.spt_values  
where type='p' AND number <= DATEDIFF(month,'{0}','{1}') ", strsDate.Replace("'", "''"), strsDate1.Replace("'", "''"));

            // Same month list as the body; an empty range leaves txt1 empty and adds no rate
            // title.
            DataSet monthDs = DBUtils.ExecuteDataSet(this.Context, strsSql);

            string txt1 = string.Empty;
            string txt2 = string.Empty;
            string y = string.Empty;
            if (monthDs.Tables.Count > 0)
            {
                // Same per-month SELECT as the body, except that MaoLi here does not subtract
                // returns; that column does not feed the rate, which uses only XiaoShouZhiBiao and
                // the derived final sales.
                for (int i = 0; i < monthDs.Tables[0].Rows.Count; i++)
                {
                    //时间范围内的月
                    y = monthDs.Tables[0].Rows[i][0].ToString();
                    //时间范围内的某月每个销售员的销售额
                    txt1 += string.Format(@"/*dialect*/
                                        select  
                                        '{0}' YueFeng,
                                        XiaoShouYuanName,
                                        XiaoShouZhiBiao, 
                                        XiaoShouEr,
                                        XiaoShouChenBen,
                                        XiaoShouEr - XiaoShouChenBen MaoLi, 
                                        case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end as TuiHuoJinEr, 
                                       case when XiaoShouZhiBiao = 0 then 100 else cast(round(((XiaoShouEr-(case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end))/XiaoShouZhiBiao)*100,100) as  numeric(38,2)) end as WanChenlv
                                        from(
                                        select    
                                        XiaoShouYuanName, 
                                        cast(round(sum(XiaoShouEr),100) as  numeric(38,2)) as XiaoShouEr, 
                                        cast(round(sum(XiaoShouCB),100) as  numeric(38,2)) as  XiaoShouChenBen
                                        from
                                        (
                                        select YG_TI.FNAME as XiaoShouYuanName,
                                        sum(FALLAMOUNT_LC) as XiaoShouEr,
                                        cast(round(sum(case when  SUBSTRING(T_BD_MATERIALGROUP.FNUMBER,0,3) = '05' then T_BD_MATERIAL.F_KD_DECIMAL * 1.16 * XSCKD_TI_F.FCostPrice* (T_SAL_OUTSTOCKENTRY.FREALQTY) else  T_SAL_PRICELISTENTRY.FDEFAULTPRICEO*(T_SAL_OUTSTOCKENTRY.FREALQTY) end),100) as  numeric(38,2))  as XiaoShouCB
                                        From T_SAL_OUTSTOCK XSCKD --销售出库单
                                        left join T_SAL_OUTSTOCKENTRY_F XSCKD_TI_F --销售出库单明细表
                                        on XSCKD.FID = XSCKD_TI_F.FID  
                                        --left join T_SAL_OUTSTOCKENTRY_R XSCKD_TI_R 
                                        --on XSCKD_TI_R.FID = XSCKD.FID
                                        left join V_BD_SALESMAN XSY --销售员表
                                        on  XSY.fid = XSCKD.FSALESMANID 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
                                        left join T_SAL_OUTSTOCKENTRY on T_SAL_OUTSTOCKENTRY.FENTRYID=XSCKD_TI_F.FENTRYID
									left join T_BD_MATERIAL on T_SAL_OUTSTOCKENTRY.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表
left join T_BD_MATERIAL_L on T_BD_MATERIAL_L.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表_L
left join T_BD_MATERIALGROUP_L on T_BD_MATERIALGROUP_L.FID=T_BD_MATERIAL.FMATERIALGROUP --物料分组表_L
left join (select T_BD_MATERIAL.FNUMBER,max(FDEFAULTPRICEO) FDEFAULTPRICEO from T_SAL_PRICELISTENTRY left join T_SAL_PRICELIST  on T_SAL_PRICELIST.FID=T_SAL_PRICELISTENTRY.FID left join T_BD_MATERIAL on T_BD_MATERIAL.FMATERIALID=T_SAL_PRICELISTENTRY.FMATERIALID  where  T_SAL_PRICELIST.FFORBIDSTATUS='A' and T_SAL_PRICELISTENTRY.FEFFECTIVEDATE<='{1}' and T_SAL_PRICELISTENTRY.FEXPRIYDATE>='{2}'  group by T_BD_MATERIAL.FNUMBER ) T_SAL_PRICELISTENTRY  on T_BD_MATERIAL.FNUMBER=T_SAL_PRICELISTENTRY.FNUMBER --销售价目表_价格明细
left join T_BD_MATERIALGROUP on T_BD_MATERIALGROUP.fid=T_BD_MATERIALGROUP_L.fid --物料分组表
                                        where  
                                        (XSCKD.FDATE >= CONVERT(datetime ,'{1}',101) 
                                        and XSCKD.FDATE <=CONVERT(datetime ,'{2}',101))
                                        and CONVERT(varchar(7),XSCKD.FDATE,120) = '{0}' and T_BD_MATERIAL_L.FLOCALEID=2052 and T_BD_MATERIALGROUP_L.FLOCALEID=2052
                                        --and XSCKD_TI_R.FSRCTYPE!='SAL_OUTSTOCK'
                                        group by XSY.fid,YG_TI.FNAME
                                        )table1
                                        group by XiaoShouYuanName

                                        )
                                        table2
                                        left  join  
                                        (
                                        select cast(round(F_PAEZ_DANYUEZHIBIAO,100) as  numeric(38,2)) as XiaoShouZhiBiao,FNAME from (
                                        select  sum(F_PAEZ_DANYUEZHIBIAO) as  F_PAEZ_DANYUEZHIBIAO ,  YG_TI.FNAME as FNAME
                                        from PAEZ_t_Cust_Entry100013 
                                        left join  PAEZ_t_Cust_Entry100012 on PAEZ_t_Cust_Entry100013.FID = PAEZ_t_Cust_Entry100012.FID  
                                        left join V_BD_SALESMAN XSY --销售员表
                                        on  XSY.fid = PAEZ_t_Cust_Entry100013.F_PAEZ_XIAOSHOURENYUAN 
                                        left join T_HR_EMPINFO YG--员工表
                                        on YG.FSTAFFNUMBER=XSY.FNUMBER
                                        left join T_HR_EMPINFO_L YG_TI--员工明细表
                                        on YG_TI.FID=YG.FID 
                                        and  (PAEZ_t_Cust_Entry100012.FDATECREATE >= CONVERT(datetime ,'{1}',101) 
                                        and PAEZ_t_Cust_Entry100012.FDATECREATE <=CONVERT(datetime ,'{2}',101)) 

                                        and CONVERT(varchar(7),PAEZ_t_Cust_Entry100012.FDATECREATE,120) = '{0}'
                                        group by YG_TI.FNAME )table3


                                        )table4 on  table2.XiaoShouYuanName = table4.FNAME 
                                        
                                        
										left join (
										
										select  cast(round( sum(XSTHDMX.FALLAMOUNT_LC),100) as  numeric(38,2)) as TuiHuoJinEr,YG.FSTAFFNUMBER,YG_TI.FNAME  from 
										T_SAL_RETURNSTOCKENTRY_F XSTHDMX --销售退货单明细 
										left join  T_SAL_RETURNSTOCK  XSTHD on XSTHD.FID  = XSTHDMX.FID--销售退货单 
										left join V_BD_SALESMAN XSY --销售员表
										on  XSY.fid = XSTHD.FSALESMANID 
										left join T_HR_EMPINFO YG--员工表
										on YG.FSTAFFNUMBER = XSY.FNUMBER
										left join T_HR_EMPINFO_L YG_TI--员工明细表
										on YG_TI.FID=YG.FID 

										where
                                        (XSTHD.FDATE >= CONVERT(datetime ,'{1}',101) 
                                        and XSTHD.FDATE <=CONVERT(datetime ,'{2}',101))
                                        and CONVERT(varchar(7),XSTHD.FDATE,120) = '{0}'
										group by YG.FSTAFFNUMBER,YG_TI.FNAME
										)table5 on table5.FNAME = table2.XiaoShouYuanName


                                        union all ", y, strsDate.Replace("'", "''"), strsDate1.Replace("'", "''"));

                }

                if (txt1 != "")
                {

                    // Removes the trailing union all, as the body does.
                    txt1 = txt1.Remove(txt1.Length - 10, 10);
                    // The rate is total final sales over total target, times 100, with two
                    // decimals and a percent sign; a zero total target gives 100%. Example: final
                    // sales 800 and 1200 against targets 1000 and 1500 give 2000 / 2500 * 100 =
                    // 80.00%. SUM skips null targets, so months without a target add to the top
                    // only; if all targets are null, neither branch matches and the value is null.
                    txt2 += string.Format(@"/*dialect*/     
                                                            select
                                                            case 
                                                            when sum(XiaoShouZhiBiao) = 0   then '100%'    
                                                            when sum(XiaoShouZhiBiao) <> 0  
                                                            then CONVERT(varchar(10), cast( sum(ZuiZhongXiaoShouEr) / sum(XiaoShouZhiBiao) * 100 as numeric(38,2))) + '%' 
                                                            end  as XiaoShouZhiBiaoWanChenLvHuiZong 
                                                            from (  
                                                            select *,
                                                            case 
                                                            when XiaoShouZhiBiao = 0   then '100%' 
                                                            when XiaoShouZhiBiao <> 0  then 
                                                            cast( ZuiZhongXiaoShouEr / XiaoShouZhiBiao * 100 as numeric(38,2))
                                                            end  as XiaoShouZhiBiaoWanChenLv
                                                            from (    
                                                            select *,
                                              
                                                            XiaoShouEr - (case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end) as ZuiZhongXiaoShouEr --最终销售额
                                                            from({0})table4 )table8
                                                            where 1=1 
                                                            and  XiaoShouYuanName is not null  
                                                            and XiaoShouYuanName <> '' 
                                                            {1} ) table9", txt1, strsSQL3);
                    // An aggregate query without GROUP BY always returns exactly one row, so
                    // Rows[0] exists even when the filtered union is empty.
                    var ds2 = DBUtils.ExecuteDataSet(this.Context, txt2);
                    // A null rate arrives as DBNull, whose ToString gives an empty string, so the
                    // title then shows nothing.
                    reportTitles.AddTitle("F_PAEZ_Text", ds2.Tables[0].Rows[0][0].ToString());//完成率
                }

            }

            return reportTitles;
        }
    }
}
