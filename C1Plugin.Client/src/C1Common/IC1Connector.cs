using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Service;

namespace C1Common
{
    /// <summary>
    /// интерфейс для работы с С1
    /// </summary>
    public interface IC1Connector
    {
        /// <summary>
        /// Получить строчку последней ошибки
        /// </summary>
        /// <returns></returns>
        string Result();

        /// <summary>
        /// Получить данные п изделию
        /// </summary>
        /// <param name="objectCode">код изделия</param>
        /// <param name="versionCode">код версии</param>
        /// <param name="includeObject">включать ли текущий объект</param>
        /// <param name="includeChilds">включать ли подобъекты</param>
        /// <returns></returns>
        DObject GetObjectData(string objectCode, string versionCode, bool includeObject, bool includeChilds);

        /// <summary>
        /// Получить последние цены на материалы
        /// </summary>
        /// <param name="objectCodes">коды объектов</param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="allPrices">true - вернет все цены на данную дату, false - вернет по одной цене на моменты времени, включая крайние точки</param>
        /// <returns>объект, Список материалов</returns>
        Dictionary<string, List<C1Material>> GetLastCena(List<string> objectCodes, DateTime from, DateTime to, bool allPrices);

    }
}
