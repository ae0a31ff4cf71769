<%@ Control Language="c#" Inherits="Welririx.Contract.ContractorSearch" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
  <wx:GroupBox id="GroupBox1" runat="server" Text="Contractor">
    <wx:EditBox id="contractorId" runat="server" SearchField="ContactIdentity.ContractorId" />
    <wx:EditBox id="lastName" runat="server" SearchField="ContactIdentity.LastName" />
    <wx:EditBox id="firstName" runat="server" SearchField="ContactIdentity.FirstName" />
    <wx:EditBox id="middleName" runat="server" SearchField="ContactIdentity.MiddleName" />
    <wx:EditBox id="city" runat="server" SearchField="ContactIdentity.City" />
    <wx:EditBox id="state" runat="server" SearchField="ContactIdentity.State" />
    <wx:EditBox id="zip" runat="server" SearchField="ContactIdentity.Zip" />
    <wx:EditBox id="phone" runat="server" SearchField="ContactIdentity.Phone" />
  </wx:GroupBox>
  <wx:Grid id="ContractorList" runat="server" Component="ContactIdentityCollection" KeyField="IdentityKey">
    <wx:GridColumn id="gContractorId" runat="server" Field="ContractorId" Text="Contractor ID" />
    <wx:GridColumn id="gLastName" runat="server" Field="LastName" Text="Last Name" />
    <wx:GridColumn id="gFirstName" runat="server" Field="FirstName" Text="First Name" />
    <wx:GridColumn id="gMI" runat="server" Field="MiddleName" Text="MI" />
    <wx:GridColumn id="gCity" runat="server" Field="City" Text="City" />
  </wx:Grid>
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnSearch" runat="server" Text="Search" Command="PerformSearch" />
    <wx:Button id="btnSelect" runat="server" Text="Select" Command="OnSelect" />
  </wx:NavigationBar>
</wx:SearchGridLayout>
