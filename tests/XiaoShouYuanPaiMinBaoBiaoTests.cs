/*
 * Runs XiaoShouYuanPaiMinBaoBiao on seeded data for every salesperson (id 0) and for one by id. It
 * checks rows and titles, plus the cases of a reversed range, an empty end date and a zero target.
 * Salesperson 100 also has a name row in locale 1033, yet the expected lines hold only the 2052
 * name, so that row must neither add rows nor change the name.
 */
using System.Collections.Generic;
using Xunit;

namespace weltetra.Tests
{
    public class XiaoShouYuanPaiMinBaoBiaoTests
    {
        public XiaoShouYuanPaiMinBaoBiaoTests()
        {
            Db.Clean();
            Db.Materials();
            Db.Insert("V_BD_SALESMAN", 100, "S100");
            Db.Insert("V_BD_SALESMAN", 200, "S200");
            Db.Insert("V_BD_SALESMAN_L", 100, "Zhang San", 1033);
            Db.Insert("V_BD_SALESMAN_L", 100, "张三", 2052);
            Db.Insert("V_BD_SALESMAN_L", 200, "李四", 2052);
            Db.Insert("T_HR_EMPINFO", 1, "S100");
            Db.Insert("T_HR_EMPINFO", 2, "S200");
            Db.Insert("T_HR_EMPINFO_L", 1, "张三");
            Db.Insert("T_HR_EMPINFO_L", 2, "李四");
            // Sale 1 is M1, which costs 2 * 1.16 * 20 * 10 = 464. The other sales are M2 at the
            // active list's 30 a unit, so 5, 2 and 4 units cost 150, 60 and 120.
            Db.Sale(1, "2023-12-10", null, 100, 1, 10m, 900m, 20m);
            Db.Sale(2, "2023-12-11", null, 200, 2, 5m, 300m, 0m);
            Db.Sale(3, "2024-01-05", null, 100, 2, 2m, 100m, 0m);
            Db.Sale(4, "2024-01-06", null, 200, 2, 4m, 200m, 0m);
            Db.Return(1, "2023-12-15", null, 100, 40m);
            Db.Insert("PAEZ_t_Cust_Entry100012", 1, "2023-12-01");
            Db.Insert("PAEZ_t_Cust_Entry100013", 1, 1, 100, 1000m);
            Db.Insert("PAEZ_t_Cust_Entry100013", 2, 1, 200, 500m);
            Db.Insert("PAEZ_t_Cust_Entry100012", 2, "2024-01-02");
            Db.Insert("PAEZ_t_Cust_Entry100013", 3, 2, 100, 200m);
            Db.Insert("PAEZ_t_Cust_Entry100013", 4, 2, 200, 400m);
        }

        [Fact]
        public void AllSalespeopleOrOne()
        {
            // For 张三 2023-12, gross profit 396 is 900 - 464 - 40, with the return already taken
            // off. Final sales 860 is 900 - 40, which gives the rate 860/1000 = 86.00.
            var lines = Db.Lines("XiaoShouYuanPaiMinBaoBiao", "2023-12-01", "2024-01-31", "0", out var titles);

            // 销售员|月份|指标|销售额|成本|毛利 (less returns)|退货|最终销售额|完成率
            var zhangSan = new[]
            {
                "张三|2023-12|1000.00|900.00|464.00|396.00|40.00|860.00|86.00",
                "张三|2024-01|200.00|100.00|60.00|40.00|0.00|100.00|50.00",
            };
            Assert.Equal(new[]
            {
                zhangSan[0], zhangSan[1],
                "李四|2023-12|500.00|300.00|150.00|150.00|0.00|300.00|60.00",
                "李四|2024-01|400.00|200.00|120.00|80.00|0.00|200.00|50.00",
            }, lines);
            // 69.52% is all final sales 860+100+300+200 = 1460 over all targets 1000+200+500+400 =
            // 2100. Id 0 shows as 所有.
            Assert.Equal(new Dictionary<string, string>
            {
                ["F_PAEZ_XiaoShouRuan"] = "所有", ["F_PAEZ_Date"] = "2023-12-01", ["F_PAEZ_Date1"] = "2024-01-31", ["F_PAEZ_Text"] = "69.52%",
            }, titles);

            // With id 100 only 张三's rows remain, and the rate becomes (860+100)/(1000+200) =
            // 80.00%.
            lines = Db.Lines("XiaoShouYuanPaiMinBaoBiao", "2023-12-01", "2024-01-31", "100", out titles);

            Assert.Equal(zhangSan, lines);
            Assert.Equal(new Dictionary<string, string>
            {
                ["F_PAEZ_XiaoShouRuan"] = "张三", ["F_PAEZ_Date"] = "2023-12-01", ["F_PAEZ_Date1"] = "2024-01-31", ["F_PAEZ_Text"] = "80.00%",
            }, titles);
        }

        [Fact]
        public void EndBeforeStartAddsNoRate()
        {
            // A start after the end builds no rows, and the rate title is left out.
            var lines = Db.Lines("XiaoShouYuanPaiMinBaoBiao", "2024-01-31", "2023-12-01", "0", out var titles);

            Assert.Empty(lines);
            Assert.DoesNotContain(titles, t => t.Key == "F_PAEZ_Text");

            // the host hands null for a date left empty
            lines = Db.Lines("XiaoShouYuanPaiMinBaoBiao", "2023-12-01", null, "0", out titles);

            // An empty end date leaves only the salesperson and start-date titles.
            Assert.Empty(lines);
            Assert.Equal(new Dictionary<string, string> { ["F_PAEZ_XiaoShouRuan"] = "所有", ["F_PAEZ_Date"] = "2023-12-01" }, titles);
        }

        [Fact]
        public void ZeroTargetRatesHundred()
        {
            Db.Insert("PAEZ_t_Cust_Entry100012", 3, "2024-02-01");
            // This zero target belongs to 李四 in February, the only month in the range that
            // follows.
            Db.Insert("PAEZ_t_Cust_Entry100013", 5, 3, 200, 0m);
            Db.Sale(5, "2024-02-03", null, 200, 2, 1m, 50m, 0m);

            var lines = Db.Lines("XiaoShouYuanPaiMinBaoBiao", "2024-02-01", "2024-02-29", "0", out var titles);

            // 50 sales less 30 cost leaves 20. The row rate is 100.00, and the title shows 100%
            // with no decimals.
            Assert.Equal(new[] { "李四|2024-02|0.00|50.00|30.00|20.00|0.00|50.00|100.00" }, lines);
            Assert.Contains(new KeyValuePair<string, string>("F_PAEZ_Text", "100%"), titles);
        }
    }
}
