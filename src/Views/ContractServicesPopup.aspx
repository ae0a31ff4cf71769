<%@ Page Language="c#" Inherits="Welririx.Contract.ContractServicesPopup" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Search">
  <wx:EditBox id="SearchEdit_ebContract" runat="server" SearchField="ServiceContract.ContractKey" />
  <wx:EditBox id="SearchEdit_ebContractor" runat="server" SearchField="ServiceContract.ContractLineItems.ServicesRates.ContractorContact.ContractorId" />
  <wx:Button id="btnContractor" runat="server" Text="Contractor" Command="OnSelectContractor" />
  <wx:EditBox id="SearchEdit_ebSection" runat="server" SearchField="ServiceContract.ContractLineItems.Section" />
  <wx:EditBox id="SearchEdit_ebSubsection" runat="server" SearchField="ServiceContract.ContractLineItems.Subsection" />
  <wx:EditBox id="SearchEdit_ebReference" runat="server" SearchField="ServiceContract.ContractLineItems.Reference" />
  <wx:EditBox id="SearchEdit_ebSearch" runat="server" SearchField="ServiceContract.ContractLineItems.Description" />
</wx:GroupBox>
<wx:GroupBox id="Groupbox2" runat="server" Text="Contract Services">
  <wx:Tree id="trTree" runat="server" ExpandCommand="ExpandNode" />
</wx:GroupBox>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSearch" runat="server" Text="Search" Command="PerformSearch" />
  <wx:Button id="btnSelect" runat="server" Text="Select" Command="OnSelect" />
</wx:NavigationBar>
