/*
 * Builds a sales-region report on the Kingdee BOS report framework from the filter's FDate and
 * FDate1 range. For each month in the range and each sales region, it totals outbound sales,
 * estimated cost, gross margin, returns and the region's monthly target, and works out the
 * completion rate. GetYueFengSql asks SQL Server for the yyyy-MM months in the range, then builds
 * one select per month and joins them with union all. BuilderReportSqlAndTempTable runs that union
 * into the framework's temp table, and GetReportTitles wraps the same union to compute one overall
 * completion rate for the title. Each of the two callers runs the month query again on its own.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
namespace weltetra
{
    /// <summary>
    /// 大区排名表
    /// </summary>
    [Description("大区排名表")]
    public class DaQuPaiMinBaoBiao : SysReportBaseService
    {
        /// <summary>
        /// Sets the framework's report properties before any data is requested; base.Initialize
        /// runs first so the settings below are not reset by it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // None of the per-month selects produce a column with this name; it comes from the
            // KSQL_SEQ expression that BuilderReportSqlAndTempTable appends to every row.
            this.ReportProperty.IdentityFieldName = "FIDENTITYID";//设置主键
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            // The total row sums the fields listed in GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;//开启总计行
            this.ReportProperty.ReportName = new LocaleValue("浏览大区销售指标录入汇总表", base.Context.UserLocale.LCID);
            DecimalControlField decimalControlField = new DecimalControlField
            {
                ByDecimalControlFieldName = "XiaoShouEr",//制定小数点字段
                DecimalControlFieldName = "FAMOUNTDIGITS"//根据字段获取小数位数
            };
        }

        /// <summary>
        /// 显示列标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The keys here must match the column aliases produced by the SQL in GetYueFengSql,
            // because values are bound by name.
            ReportHeader header = new ReportHeader();
            header.AddChild("DaQuMinChen", new LocaleValue("大区名称", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            header.AddChild("YueFeng", new LocaleValue("月份", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            header.AddChild("XiaoShouZhiBiao", new LocaleValue("当月指标", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("XiaoShouEr", new LocaleValue("销售额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("XiaoShouChenBen", new LocaleValue("销售成本", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("MaoLi", new LocaleValue("毛利", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("TuiHuoJinEr", new LocaleValue("退货金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("ZuiZhongXiaoShouEr", new LocaleValue("最终销售额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // Holds the per-row percentage computed in SQL; for a zero target it is 100, and for a
            // region with no target row it is null.
            header.AddChild("XiaoShouZhiBiaoWanChenLv", new LocaleValue("当月指标完成率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);


            return header;
        }

        /// <summary>
        /// 合计列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The rate column is left out because summing per-row percentages gives no meaningful
            // total; GetReportTitles shows the overall rate instead.
            List<SummaryField> SummaryFields = new List<SummaryField>
            {
                new SummaryField("XiaoShouZhiBiao", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("XiaoShouEr", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("XiaoShouChenBen", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("MaoLi", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("TuiHuoJinEr", BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("ZuiZhongXiaoShouEr", BOSEnums.Enu_SummaryType.SUM)
            };
            return SummaryFields;
        }


        /// <summary>
        /// 表头标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Besides the title values, this method also runs the rate query over the per-month
            // select of GetYueFengSql, because the overall completion rate shown in the title
            // depends on the same per-month data.
            ReportTitles titles = new ReportTitles();
            // These filter keys are the same ones GetYueFengSql reads, so the title dates and the
            // data range always come from one filter.
            string FDate = Convert.ToString(filter.FilterParameter.CustomFilter["FDate"]);//开始时间
            string FDate1 = Convert.ToString(filter.FilterParameter.CustomFilter["FDate1"]);//结束时间
            // Date titles are only added when a value was chosen. Convert.ToString gives "" for a
            // field left empty (null).
            if ((FDate != "") && (FDate != null))
            {
                titles.AddTitle("F_PAEZ_Date", FDate);
            }
            if ((FDate1 != "") && (FDate1 != null))
            {
                titles.AddTitle("F_PAEZ_Date1", FDate1);
            }
            string IsNull = "";

            // Builds and runs the month list query again, separately from
            // BuilderReportSqlAndTempTable.
            string ShowText2 = GetYueFengSql(filter);
            string ShowText3 = string.Empty;


            if (ShowText2 != "")
            {
                // Rates over the total of all shown rows rather than averaging row rates: final
                // sales of 1000 and 500 against targets of 2000 and 1000 give 1500 / 3000 * 100 =
                // 50.00%. A zero total target gives '100%'. When every target is null the sum is
                // null, neither branch matches, and the title text ends up empty.
                ShowText3 += String.Format(@"/*dialect*/  
                                select
                                case 
                                when sum(XiaoShouZhiBiao) = 0   then '100%'    
                                when sum(XiaoShouZhiBiao) <> 0  
                                then CONVERT(varchar(10), cast( sum(ZuiZhongXiaoShouEr) / sum(XiaoShouZhiBiao) * 100 as numeric(38,2))) + '%' 
                                end  as XiaoShouZhiBiaoWanChenLvHuiZong 
                                from (           
                                select 
                                table5.XiaoShouZhiBiao  as  XiaoShouZhiBiao,
                                ZuiZhongXiaoShouEr
                                from({0})table5
                                where 1=1 
                                and  DaQuNeiMa is not null  and DaQuNeiMa <> '' 
                                and  DaQuMinChen is not null   and DaQuMinChen <> '' 
                                {1} ) table9", ShowText2,IsNull);






            }
            if (ShowText3 != "")
            {
                DataSet dsxiaoshou1 = DBUtils.ExecuteDataSet(base.Context, ShowText3);
                // An aggregate select without group by returns exactly one row, so Rows[0] exists
                // whenever the query ran.
                titles.AddTitle("F_PAEZ_Text", dsxiaoshou1.Tables[0].Rows[0][0].ToString());
            }

            return titles;
        }

        /// <summary>
        /// 报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // An empty result here means the range produced no months, for example when FDate1
            // falls in an earlier month than FDate.
            string ShowText2 = GetYueFengSql(filter);
            string ShowText4 = string.Empty;
            // sequence号 用于排序
            KSQL_SEQ = string.Format(KSQL_SEQ, "DaQuMinChen");
            // Rows without a region code or name are left out, as in the rate title, so the rate
            // covers the rows shown. With no months ShowText4 stays empty and nothing is built.
            if (ShowText2 != "")
            {
                // KSQL_SEQ is formatted with DaQuMinChen as its sort column and adds the identity
                // column to each row. select into creates the framework-supplied table from the
                // unioned month rows, ordered by region name and then month.
                ShowText4 += String.Format(@"/*dialect*/
                                select *,{0} into {1}
                                from({2})table5
                                where 1=1 
                                and  DaQuNeiMa is not null  and DaQuNeiMa <> '' 
                                and  DaQuMinChen is not null   and DaQuMinChen <> '' 
                                order by DaQuMinChen,YueFeng", KSQL_SEQ, tableName, ShowText2);
            }
            // Runs the built statement even when ShowText4 is still empty.
            DBUtils.Execute(base.Context, ShowText4);
        }

        /// <summary>
        /// 每月明细: one select per month of the range, joined by union all; empty when the range
        /// has no month
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetYueFengSql(IRptParams filter)
        {
            // CustomFilter holds the values the user entered in the report's filter form.
            DynamicObject Filter = filter.FilterParameter.CustomFilter;


            // Each single quote is doubled so that the value stays inside the quoted SQL date
            // literals that every month select embeds.
            string startDate = Convert.ToString(Filter["FDate"]).Replace("'", "''");
            string endDate = Convert.ToString(Filter["FDate1"]).Replace("'", "''");

            

            // master.dbo.spt_values rows of type 'p' are the numbers 0 to 2047. Keeping those up
            // to the month difference gives one DATEADD offset per month, so both end months are
            // included. A start and an end two months apart give DATEDIFF 2, offsets 0, 1 and 2,
            // and three yyyy-MM strings (style 120 cut to 7 characters). An end in an earlier
            // month makes DATEDIFF negative, which returns no rows.
            string GetYear = String.Format(@"/*dialect*/
select convert(varchar(7),DATEADD(month,number,'{0}'),120) AS Year_Month  
from master.dbo.spt_values  
where type='p' AND number <= DATEDIFF(month,'{0}','{1}') ", startDate, endDate);


            // Runs once per call of this method, which is from both GetReportTitles and
            // BuilderReportSqlAndTempTable.
            DataSet dsDate = DBUtils.ExecuteDataSet(base.Context, GetYear);

            string ShowText2 = string.Empty;

            string Year_Month = string.Empty;


            // If there are no tables or no rows, ShowText2 stays empty: no rows and no rate title.
            if (dsDate.Tables.Count > 0)
            {
                // Appends one full select per month, each ending in "union all "; the trailing one
                // is stripped after the loop.
                for (int i = 0; i < dsDate.Tables[0].Rows.Count; i++)
                {
                    // The yyyy-MM text serves both as the literal YueFeng column and as the month
                    // that every subquery compares with CONVERT(varchar(7), date, 120).
                    Year_Month = dsDate.Tables[0].Rows[i][0].ToString();


                    // Each subquery must lie both in the overall range and in this month, so the
                    // first and last months cover only part of their days. Sales (table1) drive
                    // the rows: a region with a target or returns but no sales that month does not
                    // appear. Missing returns become 0. Cost uses F_KD_DECIMAL * 1.16 * FCostPrice
                    // * qty when the group number's first two characters are '05' (SUBSTRING from
                    // 0 with length 3 yields two), else the highest price-list price valid over
                    // the whole range times qty. round(x,100) leaves values unchanged; the
                    // numeric(38,2) cast rounds to two decimals. Sales 1200, returns 200, target
                    // 2000 give a final of 1000 and a rate of 50.00.
                    ShowText2 += String.Format(@"/*dialect*/
                                    select 
                                    YueFeng,
                                    DaQuNeiMa,
                                    DaQuNeiMa1,
                                    DaQuMinChen,
                                    XiaoShouZhiBiao,
                                    XiaoShouEr ,
                                    XiaoShouChenBen,
                                    MaoLi,
                                    case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end as TuiHuoJinEr,
                                    DaQuNeiMa2,
                                    XiaoShouEr -  (case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end) as ZuiZhongXiaoShouEr,
                                    case when XiaoShouZhiBiao = 0 then 100 else cast(round(((XiaoShouEr-(case when TuiHuoJinEr is null then 0 else  TuiHuoJinEr end))/XiaoShouZhiBiao)*100,100)  as  numeric(38,2)) end  XiaoShouZhiBiaoWanChenLv 
                                    from (
                                    select 
                                    YueFeng,
                                    DaQuNeiMa,
                                    DaQuMinChen,
                                    XiaoShouEr,
                                    XiaoShouChenBen,
                                    MaoLi,
                                    XiaoShouZhiBiao,
                                    DaQuNeiMa1,
                                    TuiHuoJinEr,
                                    DaQuNeiMa2
                                    from(
                                    select 
                                    '{0}' YueFeng,
                                    XSCKD.F_kd_Assistant as DaQuNeiMa,
                                    DanXuanFuZhuZiLiao.FDATAVALUE as DaQuMinChen,
	
                                    cast(round(sum(XSCKD_TI_F.FALLAMOUNT_LC),100)   as  numeric(38,2))  as XiaoShouEr,
                                    cast(round(sum(case when  SUBSTRING(T_BD_MATERIALGROUP.FNUMBER,0,3) = '05' then T_BD_MATERIAL.F_KD_DECIMAL *                                      1.16 * XSCKD_TI_F.FCostPrice* (T_SAL_OUTSTOCKENTRY.FREALQTY) else  T_SAL_PRICELISTENTRY.FDEFAULTPRICEO*                                        (T_SAL_OUTSTOCKENTRY.FREALQTY) end),100) as  numeric(38,2)) as XiaoShouChenBen,
                                    cast(round((sum(XSCKD_TI_F.FALLAMOUNT_LC)- sum(case when  SUBSTRING(T_BD_MATERIALGROUP.FNUMBER,0,3) = '05' then                                      T_BD_MATERIAL.F_KD_DECIMAL * 1.16 * XSCKD_TI_F.FCostPrice* (T_SAL_OUTSTOCKENTRY.FREALQTY) else                                                 T_SAL_PRICELISTENTRY.FDEFAULTPRICEO*(T_SAL_OUTSTOCKENTRY.FREALQTY) end)),100) as  numeric(38,2))  as MaoLi
                                    from 
                                    T_SAL_OUTSTOCK XSCKD --销售出库单 
                                    left join T_SAL_OUTSTOCKENTRY_F XSCKD_TI_F --销售出库单明细表
                                    on XSCKD.FID = XSCKD_TI_F.FID  
                                    --left join T_SAL_OUTSTOCKENTRY_R XSCKD_TI_R 
                                    -- on XSCKD_TI_R.FID = XSCKD.FID
                                    left join T_BAS_ASSISTANTDATAENTRY_L DanXuanFuZhuZiLiao --单选辅助资料
                                    on DanXuanFuZhuZiLiao.FENTRYID =XSCKD.F_kd_Assistant
                                    left join T_SAL_OUTSTOCKENTRY on T_SAL_OUTSTOCKENTRY.FENTRYID=XSCKD_TI_F.FENTRYID
                                    left join T_BD_MATERIAL on T_SAL_OUTSTOCKENTRY.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表
                                    left join T_BD_MATERIAL_L on T_BD_MATERIAL_L.FMATERIALID=T_BD_MATERIAL.FMATERIALID --物料信息表_L
                                    left join T_BD_MATERIALGROUP_L on T_BD_MATERIALGROUP_L.FID=T_BD_MATERIAL.FMATERIALGROUP --物料分组表_L
                                    left join (select T_BD_MATERIAL.FNUMBER,max(FDEFAULTPRICEO) FDEFAULTPRICEO from T_SAL_PRICELISTENTRY 
                                    left join T_SAL_PRICELIST  on T_SAL_PRICELIST.FID=T_SAL_PRICELISTENTRY.FID                      
                                    left join T_BD_MATERIAL on T_BD_MATERIAL.FMATERIALID=T_SAL_PRICELISTENTRY.FMATERIALID  where                                                      T_SAL_PRICELIST.FFORBIDSTATUS='A' and T_SAL_PRICELISTENTRY.FEFFECTIVEDATE<='{1}' and                                                       T_SAL_PRICELISTENTRY.FEXPRIYDATE>='{2}'  group by T_BD_MATERIAL.FNUMBER ) T_SAL_PRICELISTENTRY  on                                         T_BD_MATERIAL.FNUMBER=T_SAL_PRICELISTENTRY.FNUMBER --销售价目表_价格明细
                                    left join T_BD_MATERIALGROUP on T_BD_MATERIALGROUP.fid=T_BD_MATERIALGROUP_L.fid --物料分组表
                                    where (XSCKD.FDATE >= CONVERT(datetime ,'{1}',101) and XSCKD.FDATE <=CONVERT(datetime , '{2}',101))
                                    and CONVERT(varchar(7),XSCKD.FDATE,120) = '{0}' and T_BD_MATERIAL_L.FLOCALEID=2052 and T_BD_MATERIALGROUP_L.FLOCALEID=2052
                                    --and XSCKD_TI_R.FSRCTYPE!='SAL_OUTSTOCK'
                                    group by DanXuanFuZhuZiLiao.FDATAVALUE,XSCKD.F_kd_Assistant
                                    ) table1 
                                    left join 
                                    (
                                    select 
                                    cast(round(sum(DQXSZBLRMX.F_PAEZ_DANYUEZHIBIAO),100)  as  numeric(38,2)) as XiaoShouZhiBiao,
                                    F_PAEZ_DAQU as DaQuNeiMa1
                                    from PAEZ_t_Cust_Entry100055 DQXSZBLRMX 
                                    left join PAEZ_t_Cust_Entry100054 DQXSZBLR on DQXSZBLRMX.FID = DQXSZBLR.FID 
                                    left join T_BAS_ASSISTANTDATAENTRY_L DanXuanFuZhuZiLiao --单选辅助资料 
                                    on DanXuanFuZhuZiLiao.FENTRYID =DQXSZBLRMX.F_PAEZ_DAQU
                                    where (DQXSZBLR.FDATECREATE >= CONVERT(datetime ,'{1}',101) and DQXSZBLR.FDATECREATE <=CONVERT(datetime , '{2}',101))
                                    and CONVERT(varchar(7), DQXSZBLR.FDATECREATE,120) = '{0}'
                                    group by DanXuanFuZhuZiLiao.FDATAVALUE,F_PAEZ_DAQU
                                    )table2 on table2.DaQuNeiMa1 = table1.DaQuNeiMa 

                                    left join (
                                    select 
                                    cast(round( sum(XSTHDMX.FALLAMOUNT_LC),100) as  numeric(38,2)) as TuiHuoJinEr,
                                    DanXuanFuZhuZiLiao.FENTRYID as DaQuNeiMa2
                                    from T_SAL_RETURNSTOCKENTRY_F XSTHDMX --销售退货单明细 
                                    left join  T_SAL_RETURNSTOCK  XSTHD on XSTHD.FID  = XSTHDMX.FID--销售退货单 
                                    left join T_BAS_ASSISTANTDATAENTRY_L DanXuanFuZhuZiLiao --单选辅助资料 
                                    on DanXuanFuZhuZiLiao.FENTRYID = XSTHD.F_KD_ASSISTANT
                                    where(XSTHD.FDATE >= CONVERT(datetime ,'{1}',101) and XSTHD.FDATE <=CONVERT(datetime ,'{2}',101))
                                    and CONVERT(varchar(7),XSTHD.FDATE,120) = '{0}'
                                    group by DanXuanFuZhuZiLiao.FENTRYID,DanXuanFuZhuZiLiao.FDATAVALUE
                                    
                                    ) table3 on table3.DaQuNeiMa2 = table1.DaQuNeiMa 

                                    )table4
                                    union all ", Year_Month, startDate, endDate);
                }
            }
            if (ShowText2 != "")
            {
                // Remove drops the trailing "union all " (9 characters plus the trailing space, 10
                // in total) left by the last loop pass, so the unioned month queries form one
                // valid select.
                ShowText2 = ShowText2.Remove(ShowText2.Length - 10, 10);
            }
            // Returns a string that callers embed as a derived table, or an empty string when
            // there were no months; callers check for emptiness before using it.
            return ShowText2;
        }
    }
}
