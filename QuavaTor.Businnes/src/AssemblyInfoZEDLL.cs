using System.Resources;
