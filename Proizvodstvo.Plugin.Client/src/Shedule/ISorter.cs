/*
 * Comparer contract that also receives the list and both items' positions, plus the priority
 * options for workplaces, products and operations.
 */
using System.Collections.Generic;
using System.Collections;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public interface ISorter<in T>
    {
        int Compare(IList list, int posX, int posY, T x, T y);
    }

    public enum RabMestoPrioretetEnum
    {
        Max,
        Same,
        Min,
    }

    public enum IzdPrioretetEnum
    {
        MaxSum,
        MaxOper,
        MinOper,
        StepByStep,
    }

    public enum OperPrioretetEnum
    {
        MaxOper,
        MinOper,
        StepByStep
    }
}
