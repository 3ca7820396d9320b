using System.Data;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using Xunit;

namespace Backend.Tests
{
    public class DatabaseTests
    {
        public static Product NewProduct(string strID, string strTitle)
        {
            return new Product
            {
                ID = strID, Name = strTitle, Author = "Ann O'Hara", Description = "", ListImagePath = "", GridImagePath = "",
                Version = "1", ISBN10 = "", ISBN13 = "", ReadingLevel = "", ProductServerPath = "", UDID = "", ModifiedDate = "",
                Subject = "", Subject2 = "", RenderMetadata = "", SysDate = "", SubStartDate = "", SubExpiryDate = "", ProductOrder = "1",
                KeyWords = "", ReaderThemeID = "0", ThumbnailVersion = "1", LaunchToolId = "0", LaunchToolType = "", Parent = "",
                Genre = "", LexileLevel = "", DraReadingLevel = "", GuidedReadingLevel = "", Language = "", GradeFrom = "", GradeTo = "",
                GradeLevel = "", BookType = "", Publisher = "", ReadingEarly = "", TCMReadingLevel = "", AgeFrom = "", AgeTo = "",
                Type = ProductType.PRODUCT_TYPE_EBOOK
            };
        }

        [Fact]
        public void D1_CreatedDatabaseStoresProductWithEncryptedTitle()
        {
            TestHost.NewUserData();
            DatabaseManager.Instance.Add(NewProduct("7", "Moby Dick"));

            DataRow objRow = DatabaseManager.Instance.FetchProductInfo("7").Tables["Products"].Rows[0];
            string strStored = objRow["Title"].ToString();
            Assert.NotEqual("Moby Dick", strStored);
            Assert.Equal("Moby Dick", TestHost.Securer.DecryptString(strStored));
        }
    }
}
