using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using Proizvodstvo.MobileServer.Interfaces;
using Proizvodstvo.Plugin.Server;
using Service;
using Xunit;

/// <summary>
/// The mobile bar-code server of the production server plugin, started by VelraTro.exe with the plugin.
/// </summary>
[Collection("production server")]
public class MobileServerTests
{
    private readonly ProductionServerFixture server;

    public MobileServerTests(ProductionServerFixture server)
    {
        this.server = server;
    }

    private static void Add(ChapterElement chapter, string name, string barCode)
    {
        Row row = chapter.CreateObject() as Row;
        row["Name"] = name;
        row["BarCode"] = barCode;
        row.Create();
    }

    [Fact]
    public void MobileServerAnswersGetDataGetHashAndSendData()
    {
        RemoteConnector client = server.OpenClient();
        Part part = DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart) as Part;
        part.Load();
        // the chapters come with the plugin's configuration of the part
        var rabMesto = (ChapterElement)part.FindChapter("RabMesto");
        var worker = (ChapterElement)part.FindChapter("Worker");
        Add(rabMesto, "Станок 1", "RM2");
        Add(worker, "Петров", "W1");
        Add(rabMesto, "Станок 2", "");

        IZyanConnection mobile = ProductionServerFixture.Mobile(ProductionServerFixture.MobilePort);
        byte[] data = mobile.SendData("GETDATA", null);
        DObject codes = DObject.Load(data);
        // the work places and workers that have a bar code, sorted by it
        Assert.Equal(new[] { "RM2", "W1" }, codes.Childs.Select(c => (string)c.GetValue("Code")).ToArray());
        Assert.Equal(new[] { "RabMesto", "User" }, codes.Childs.Select(c => (string)c.GetValue("Type")).ToArray());
        Assert.Equal("Петров", codes.Childs[1].GetValue("Name"));

        Assert.Equal(MD5.Create().ComputeHash(data), mobile.SendData("GETHASH", null));

        var shift = new DObject();
        shift.SetValue("Status", (int)Proizvodstvo.Plugin.Server.TaskStatus.InWork);
        shift.SetValue("DataType", (int)Proizvodstvo.Plugin.Server.DataType.User);
        shift.SetValue("CodeUser", "W1");
        shift.SetValue("RabMestoCode", "NO-SUCH-PLACE");
        shift.SetValue("Value", "");
        shift.SetValue("Count", 0);
        DObject answer = DObject.Load(mobile.SendData("SENDDATA", shift.SaveBuffer()));
        Assert.Equal("All OK", answer.GetValue("Result"));
        Assert.Equal("Не найдено раб. место в БД.", answer.GetValue("Exception"));
    }

    [Fact]
    public void MobileServerStartsWithThePluginOnThePortOfItsOptionsFileAndStopsWithIt()
    {
        int port = ProductionServerFixture.MobilePort + 1;
        Assert.False(ProductionServerFixture.PortOpen(port));
        File.WriteAllText(OptionsFile.FileName, "PORT=" + port + Environment.NewLine);
        var plugin = new ProizvodstvoPluginServer();
        try
        {
            ((IServerPlugin)plugin).InitPlugin();
            Assert.True(ProductionServerFixture.PortOpen(port));
            DObject answer = DObject.Load(ProductionServerFixture.Mobile(port).SendData("GETCODEDATA", new DObject().SaveBuffer()));
            Assert.Equal(123, answer.GetValue("Count"));
        }
        finally
        {
            ((IClosePlugin)plugin).ClosePlugin();
            File.Delete(OptionsFile.FileName);
        }
        Assert.False(ProductionServerFixture.PortOpen(port));
    }
}
