/*
 * Runs the DaQuPaiMinBaoBiao report through Program.Show against seeded MariaDB data and compares
 * its sorted rows and titles with worked values. xUnit builds a new instance for each fact, so the
 * constructor wipes and reseeds the tables before every test.
 */
using System.Collections.Generic;
using Xunit;

namespace weltetra.Tests
{
    public class DaQuPaiMinBaoBiaoTests
    {
        public DaQuPaiMinBaoBiaoTests()
        {
            Db.Clean();
            Db.Materials();
            Db.Insert("T_BAS_ASSISTANTDATAENTRY_L", "R1", "华东");
            Db.Insert("T_BAS_ASSISTANTDATAENTRY_L", "R2", "华南");
            Db.Sale(1, "2023-12-10", "R1", 0, 1, 10m, 500m, 20m);
            Db.Sale(2, "2023-12-20", "R2", 0, 2, 5m, 300m, 0m);
            Db.Sale(3, "2024-01-05", "R1", 0, 2, 2m, 100m, 0m);
            // This sale has no region and shows up in no row and in no total.
            Db.Sale(4, "2024-01-06", null, 0, 2, 1m, 50m, 0m);
            Db.Return(1, "2023-12-15", "R1", 0, 40m);
            // Each PAEZ_t_Cust_Entry100055 row refers by its second value to a 100054 header,
            // whose date puts its region targets in a month: 1000 and 500 in December, 200 in
            // January.
            Db.Insert("PAEZ_t_Cust_Entry100054", 1, "2023-12-01");
            Db.Insert("PAEZ_t_Cust_Entry100055", 1, 1, "R1", 1000m);
            Db.Insert("PAEZ_t_Cust_Entry100055", 2, 1, "R2", 500m);
            Db.Insert("PAEZ_t_Cust_Entry100054", 2, "2024-01-02");
            Db.Insert("PAEZ_t_Cust_Entry100055", 3, 2, "R1", 200m);
        }

        [Fact]
        public void OneRowPerRegionAndMonth()
        {
            // In 华东 2023-12, gross profit 36 is 500 - 464 and keeps the return, while final sales
            // 460 is 500 - 40, so the rate is 460/1000 = 46.00.
            var lines = Db.Lines("DaQuPaiMinBaoBiao", "2023-12-01", "2024-01-31", "0", out var titles);

            // 名称|月份|指标|销售额|成本|毛利|退货|最终销售额|完成率; 0501 costs 2*1.16*20*10, M2 the active list's 30
            Assert.Equal(new[]
            {
                "华东|2023-12|1000.00|500.00|464.00|36.00|40.00|460.00|46.00",
                "华东|2024-01|200.00|100.00|60.00|40.00|0.00|100.00|50.00",
                "华南|2023-12|500.00|300.00|150.00|150.00|0.00|300.00|60.00",
            }, lines);
            // 50.59% is the final sales 460+100+300 = 860 over the targets 1000+200+500 = 1700.
            Assert.Equal(new Dictionary<string, string>
            {
                ["F_PAEZ_Date"] = "2023-12-01", ["F_PAEZ_Date1"] = "2024-01-31", ["F_PAEZ_Text"] = "50.59%",
            }, titles);
        }

        [Fact]
        public void EndBeforeStartBuildsNoRowsAndNoRate()
        {
            // A start after the end gives no rows and no rate title.
            var lines = Db.Lines("DaQuPaiMinBaoBiao", "2024-01-31", "2023-12-01", "0", out var titles);

            Assert.Empty(lines);
            Assert.DoesNotContain(titles, t => t.Key == "F_PAEZ_Text");

            // the host hands null for a date left empty
            lines = Db.Lines("DaQuPaiMinBaoBiao", "2023-12-01", null, "0", out titles);

            Assert.Empty(lines);
            Assert.Equal(new Dictionary<string, string> { ["F_PAEZ_Date"] = "2023-12-01" }, titles);
        }

        [Fact]
        public void ZeroTargetRatesHundred()
        {
            Db.Insert("PAEZ_t_Cust_Entry100054", 3, "2024-02-01");
            Db.Insert("PAEZ_t_Cust_Entry100055", 4, 3, "R2", 0m);
            Db.Sale(5, "2024-02-03", "R2", 0, 2, 1m, 50m, 0m);

            var lines = Db.Lines("DaQuPaiMinBaoBiao", "2024-02-01", "2024-02-29", "0", out var titles);

            // A zero target rates the month 100.00: M2 costs 30, leaving 20 profit. The title then
            // reads 100% with no decimals.
            Assert.Equal(new[] { "华南|2024-02|0.00|50.00|30.00|20.00|0.00|50.00|100.00" }, lines);
            Assert.Contains(new KeyValuePair<string, string>("F_PAEZ_Text", "100%"), titles);
        }
    }
}
